/*
 * Talks to two HTTP services through one shared singleton. The identity service turns a username
 * and password into a session token, and the app service exchanges that token for a jwt, a refresh
 * token and a lifetime, which are kept in static fields. Every project call first runs
 * RefreshToken, which renews the jwt once the lifetime, counted from the last login or refresh,
 * has passed; only then does the call add the Bearer header. LoginUser must therefore succeed
 * before the other calls can authorize. Each method swallows exceptions and returns whatever
 * response it had, which may be null.
 */
using LanmeRex.API.RequestBodies;
using LanmeRex.API.Responses;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Threading.Tasks;

namespace LanmeRex.API
{
    public class SGRestClient
    {
        /// <summary>
        /// Points at the app service, used for the login exchange, projects, uploads and refresh.
        /// </summary>
        private static readonly RestClient restClient;
        /// <summary>
        /// Points at the identity service; only LoginUser calls it.
        /// </summary>
        private static readonly RestClient restOktaClient;
        private static readonly SGRestClient instance;
        /// <summary>
        /// Apart from the static constructor, only LoginUser and a successful RefreshToken write
        /// the session fields below.
        /// </summary>
        private static string token = null;
        private static bool tokenIsValid;
        private static string refreshToken = null;
        private static int tokenDurationInSeconds;
        /// <summary>
        /// Start of the current token lifetime. It is an instance field, but the private
        /// constructor leaves the singleton as the only instance, and it holds the default DateTime
        /// until the first login.
        /// </summary>
        private DateTime loginDateAndTime;

        /// <summary>
        /// Reports whether the last login exchange or successful refresh succeeded; a failed
        /// refresh does not clear it.
        /// </summary>
        public bool GetTokenIsValid()
        {
            return tokenIsValid;
        }
        private void SetTokenIsValid(bool value)
        {
            tokenIsValid = value;
        }
        /// <summary>
        /// Builds both clients once, at the service addresses in settings, and starts with no
        /// session.
        /// </summary>
        static SGRestClient()
        {
            restClient = new RestClient(Properties.Settings.Default.AppApiAddress);
            restOktaClient = new RestClient(Properties.Settings.Default.IdentityApiAddress);
            instance = new SGRestClient();

            token = null;
            tokenIsValid = false;
            refreshToken = null;
        }

        private SGRestClient() { }

        public static SGRestClient Instance => instance;
        /// <summary>
        /// Signs in in two steps: it posts the credentials to v1/authn on the identity service,
        /// then on success posts the session token to /revit/login and stores the returned jwt,
        /// refresh token and expiresIn. It returns the second response, or null when the first step
        /// fails or something throws before the second completes.
        /// </summary>
        public IRestResponse<LoginResponse> LoginUser(LoginRequestBody loginRequestBody)
        {
            RestRequest restRequest = new RestRequest("v1/authn", Method.POST);
            restRequest.AddJsonBody(loginRequestBody);
            restRequest.AddHeader("Accept", "application/json");

            IRestResponse<OktaLoginResponse> restResponseOkta = null;
            IRestResponse<LoginResponse> restResponse = null;
            try
            {
                // Taken before the requests, so the lifetime window starts before the token
                // exists; for example, expiresIn 3600 makes RefreshToken skip renewal until 3600 s
                // after this moment.
                loginDateAndTime = DateTime.Now;
                restResponseOkta = restOktaClient.Execute<OktaLoginResponse>(restRequest);
                if (restResponseOkta.IsSuccessful)
                {
                    RestRequest restRequestSG = new RestRequest("/revit/login", Method.POST);
                    // The raw session token goes in Authorization without a Bearer prefix, unlike
                    // the later calls.
                    restRequestSG.AddHeader("Authorization", restResponseOkta.Data.sessionToken);
                    restResponse = restClient.Execute<LoginResponse>(restRequestSG);
                    // Set from the second step only, so a failed identity step leaves the flag as
                    // it was.
                    SetTokenIsValid(restResponse.IsSuccessful);
                    if (restResponse.IsSuccessful)
                    {
                        token = restResponse.Data.jwt;
                        refreshToken = restResponse.Data.refreshToken;
                        tokenDurationInSeconds = restResponse.Data.expiresIn;
                    }
                }


            }
            catch (Exception)
            {
                // A thrown request or reading error, such as missing Data, returns the second
                // response if it was already assigned, otherwise null.
                return restResponse;
            }

            return restResponse;
        }

        /// <summary>
        /// Posts the typed body as JSON to project after renewing the token if needed; returns null
        /// if anything throws before the response arrives.
        /// </summary>
        public IRestResponse<ProjectResponse> CreateProject(CreateProjectRequestBody createProjectRequestBody)
        {
            RestRequest restRequest = new RestRequest("project", Method.POST);
            IRestResponse<ProjectResponse> restResponse = null;
            restRequest.AddJsonBody(createProjectRequestBody);

            try
            {
                RefreshToken();
                // Added after RefreshToken so the header carries any token that renewal has just
                // replaced.
                restRequest.AddHeader("Authorization", "Bearer " + token);
                restResponse = restClient.Execute<ProjectResponse>(restRequest);

            }
            catch (Exception)
            {
                return restResponse;
            }
            return restResponse;
        }

        /// <summary>
        /// Same as the typed overload, but accepts any object, such as the ExpandoObject from
        /// DynamicRequestObject, whose JSON leaves out empty optional fields.
        /// </summary>
        public IRestResponse<ProjectResponse> CreateProject(dynamic createProjectRequestBody)
        {
            RestRequest restRequest = new RestRequest("project", Method.POST);
            IRestResponse<ProjectResponse> restResponse = null;
            restRequest.AddJsonBody(createProjectRequestBody);

            try
            {
                RefreshToken();
                restRequest.AddHeader("Authorization", "Bearer " + token);
                restResponse = restClient.Execute<ProjectResponse>(restRequest);

            }
            catch (Exception)
            {
                return restResponse;
            }
            return restResponse;
        }

        /// <summary>
        /// Fetches the projects available to the current token from /revit/projects; on success the
        /// list is in Data.result.
        /// </summary>
        public async Task<IRestResponse<GetProjectsResponse>> GetUserProjectsAsync()
        {            
            RestRequest restRequest = new RestRequest("/revit/projects", Method.GET);
            IRestResponse<GetProjectsResponse> restResponse = null;

            try
            {
                RefreshToken();
                restRequest.AddHeader("Authorization", "Bearer " + token);
                restResponse = await restClient.ExecuteTaskAsync<GetProjectsResponse>(restRequest);

            }
            catch (Exception)
            {
                return restResponse;
            }

            return restResponse;
        }
        /// <summary>
        /// Sends every file in the list in one multipart request to project/{projectId}/files.
        /// </summary>
        public async Task<IRestResponse<ProjectResponse>> UploadFilesToProject(string projectId, List<FileInfo> files)
        {
            RestRequest restRequest = new RestRequest("project/" + projectId + "/files", Method.POST);
            IRestResponse<ProjectResponse> restResponse = null;

            try
            {
                RefreshToken();
                restRequest.AddHeader("Authorization", "Bearer " + token);

                for (int i = 0; i < files.Count; i++)
                {
                    // Each form field is "attachment " plus the file name minus its first 13
                    // characters, so a 20-character name keeps its last 7. A name shorter than 13
                    // characters throws, and the catch returns null.
                    restRequest.AddFile("attachment " + files[i].Name.Substring(13), files[i].FullName);
                }

                restResponse = await restClient.ExecuteTaskAsync<ProjectResponse>(restRequest);

            }
            catch (Exception)
            {
                return restResponse;
            }
            return restResponse;
        }
        /// <summary>
        /// Sends a single file, with fileNumber naming its form field; for example, 2 gives
        /// attachment_2.
        /// </summary>
        public async Task<IRestResponse<ProjectResponse>> UploadFileToProject(string projectId, int fileNumber, FileInfo file)
        {
            RestRequest restRequest = new RestRequest("project/" + projectId + "/files", Method.POST);
            IRestResponse<ProjectResponse> restResponse = null;

            try
            {
                RefreshToken();
                restRequest.AddHeader("Authorization", "Bearer " + token);
                restRequest.AddFile($"attachment_{fileNumber}", file.FullName);
                restResponse = await restClient.ExecuteTaskAsync<ProjectResponse>(restRequest);

            }
            catch (Exception)
            {
                return restResponse;
            }
            return restResponse;
        }

        /// <summary>
        /// Renews the jwt once its lifetime has run out by posting the stored refresh token to
        /// refresh-token. It returns true when the token is still fresh or the request did not
        /// throw, even if the reply was unsuccessful, and false only when the request or reading
        /// the reply throws.
        /// </summary>
        public bool RefreshToken()
        {
            // Example: a login at 10:00 with expiresIn 3600 skips renewal until 11:00. Before any
            // login, the default start time and a zero lifetime make this check false, so a
            // refresh is attempted.
            if (loginDateAndTime.AddSeconds(tokenDurationInSeconds) > DateTime.Now) return true;

            RestRequest restRequest = new RestRequest("refresh-token", Method.POST);
            IRestResponse<RefreshTokenResponse> restResponse = null;
            restRequest.AddJsonBody(new RefreshTokenRequestBody { token = refreshToken });
            restRequest.AddQueryParameter("s", "revit");

            try
            {
                restResponse = restClient.Execute<RefreshTokenResponse>(restRequest);

                if (restResponse.IsSuccessful)
                {
                    // Restarts the lifetime window from now and overwrites both tokens, so the
                    // previous refresh token is no longer held.
                    loginDateAndTime = DateTime.Now;
                    SetTokenIsValid(true);
                    token = restResponse.Data.jwt;
                    refreshToken = restResponse.Data.refreshToken;
                    tokenDurationInSeconds = restResponse.Data.expiresIn;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }


    }
}
