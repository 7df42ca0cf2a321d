/*
 * Runs the add-in's REST client against a local server process started by a class fixture with one
 * account and two-second tokens. The tests check that a wrong password leaves the earlier session
 * usable, that an expired token can be refreshed, and that exported roof files reach a newly
 * created project both one at a time and together. Every call goes over real HTTP to that process,
 * and its in-memory state lasts for the whole class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex.API;
using LanmeRex.API.RequestBodies;
using LanmeRex.API.Responses;
using LanmeRex.Handlers;
using LanmeRex.Helpers;
using LanmeRex.UI.ViewModels;
using Xunit;

namespace LanmeRex.Tests
{
    /// <summary>
    /// Starts the Roof Designer stand-in on a free loopback port, with tokens that live two
    /// seconds, and points the add-in's service addresses at it before SGRestClient is first used.
    /// </summary>
    public sealed class RoofDesignerServer : IDisposable
    {
        internal const string Email = "anna@example.com";
        internal const string Password = "Correct-Horse-1";
        /// <summary>
        /// In seconds; kept short so the refresh test only has to wait three seconds.
        /// </summary>
        internal const int TokenLifetime = 2;
        private readonly Process process;

        public RoofDesignerServer()
        {
            // Binding to port 0 lets the operating system pick a free port, which is read back and
            // released so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The server dll path comes from the assembly metadata entry keyed by this class's
            // name; Single throws if the test assembly has none or more than one.
            var serverDll = typeof(RoofDesignerServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "RoofDesignerServer").Value;
            // The options come in name and value pairs; the dll path is quoted so spaces in it
            // survive.
            var startInfo = new ProcessStartInfo("dotnet", $"\"{serverDll}\" --port {port} --account {Email}={Password} --token-lifetime {TokenLifetime}") { UseShellExecute = false };
            // Double underscores in an environment variable stand for section separators in
            // ASP.NET Core configuration, so this sets the default log level to Warning and keeps
            // per-request logs out of the test output.
            startInfo.EnvironmentVariables["Logging__LogLevel__Default"] = "Warning";
            process = Process.Start(startInfo);
            // Polls every 200 ms until the port accepts a connection; once attempt reaches 100 the
            // filter no longer matches and the SocketException escapes, so startup gives up after
            // about 20 seconds.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException) when (attempt < 100)
                {
                    Thread.Sleep(200);
                }
            }
            // One server answers both services, so both settings get the same base address.
            Properties.Settings.Default.AppApiAddress = $"http://127.0.0.1:{port}/api";
            Properties.Settings.Default.IdentityApiAddress = $"http://127.0.0.1:{port}/api";
        }

        public void Dispose()
        {
            // The server keeps accounts, tokens and projects only in memory, so killing it
            // discards them all.
            process.Kill();
            process.Dispose();
        }
    }

    /// <summary>
    /// SGRestClient keeps one session for the whole process, so these tests share one class and
    /// each signs in first.
    /// </summary>
    public class RoofDesignerServiceTests : IClassFixture<RoofDesignerServer>
    {
        /// <summary>
        /// Signs in with the fixture's email and the given password; a null response and a
        /// non-success status both count as failure.
        /// </summary>
        private static bool SignIn(string password = RoofDesignerServer.Password)
        {
            var response = SGRestClient.Instance.LoginUser(new LoginRequestBody { username = RoofDesignerServer.Email, password = password, options = new LanmeRex.API.RequestBodies.Options() });
            return response != null && response.IsSuccessful;
        }

        [Fact]
        public async Task SignInTakesTokensOnlyForTheRightPassword()
        {
            Assert.True(SignIn());
            Assert.True(SGRestClient.Instance.GetTokenIsValid());

            // A failed sign-in must not drop the tokens from the earlier one: the token stays
            // valid and a protected request still succeeds.
            Assert.False(SignIn("Wrong-Password-1"));
            Assert.True(SGRestClient.Instance.GetTokenIsValid());
            Assert.True((await SGRestClient.Instance.GetUserProjectsAsync()).IsSuccessful);
        }

        [Fact]
        public async Task AnExpiredTokenIsRefreshedAndTheNextRequestAccepted()
        {
            Assert.True(SignIn());
            // Waits one second past the two-second lifetime, so the server rejects the old jwt
            // before the refresh.
            await Task.Delay((RoofDesignerServer.TokenLifetime + 1) * 1000);

            Assert.True(SGRestClient.Instance.RefreshToken());
            Assert.True(SGRestClient.Instance.GetTokenIsValid());
            Assert.True((await SGRestClient.Instance.GetUserProjectsAsync()).IsSuccessful);
        }

        [Fact]
        public async Task AddToProjectExportsEachCheckedRoofAndUploadsTheFiles()
        {
            var document = new Document("/models/upload.rvt");
            var type = Model.RoofType(document);
            var roofs = new[] { Model.SlopedRoof(document, type, ElementId.InvalidElementId, 0, 20), Model.SlopedRoof(document, type, ElementId.InvalidElementId, 30, 20) };
            var app = new UIApplication(document);
            var checkedRoofs = roofs.Select(r => new RoofViewModel { RoofId = r.Id.IntegerValue, RoofName = r.Name, Checked = true }).ToList();
            var handler = new SGExportViewsHandler(Model.Open(document), checkedRoofs);
            List<FileInfo> files = null;
            // The callback captures the exported files while the handler runs; they are kept for
            // the uploads further down.
            handler.ExecuteActionAfterCreatingFiles = () => files = ExportViewHelper.GetCreatedFiles();

            handler.Execute(app);

            // Sorted by name, the files line up with the roofs in creation order, and the second
            // line of each names the element id it exported.
            Assert.Equal(roofs.Select(r => "Elements: " + r.Id), files.OrderBy(f => f.Name).Select(f => File.ReadAllLines(f.FullName)[1]));
            // Exporting must leave no view behind except the model's {3D} view.
            Assert.Equal(new[] { "{3D}" }, new FilteredElementCollector(document).OfClass(typeof(View)).Select(v => v.Name));

            Assert.True(SignIn());
            var project = new ProjectResponse { name = "Office block", buildingName = "North wing", author = "Anna", client = "", coordinates = new Coordinates { lat = "46.05", lng = "14.51" } };
            // The server returns the same object it was posted, with an id and file list added, so
            // the absence of the empty client field in the reply shows the request body left it
            // out.
            var created = SGRestClient.Instance.CreateProject(new CreateProjectRequestBody(project).DynamicRequestObject());
            Assert.True(created.IsSuccessful);
            Assert.DoesNotContain("\"client\"", created.Content);
            var projectId = created.Data._id;
            var listed = (await SGRestClient.Instance.GetUserProjectsAsync()).Data.result.Single(p => p._id == projectId);
            // The listed coordinates print as lat, a comma and a space, then lng.
            Assert.Equal(("Office block", "North wing", "46.05, 14.51"), (listed.name, listed.buildingName, listed.coordinates.ToString()));

            // The server's reply lists every file the project holds under its form field name, so
            // after the second upload both attachment_1 and attachment_2 appear.
            SuccessfulContent(await SGRestClient.Instance.UploadFileToProject(projectId, 1, files[0]));
            var oneByOne = SuccessfulContent(await SGRestClient.Instance.UploadFileToProject(projectId, 2, files[1]));
            Assert.Contains("\"attachment_1\"", oneByOne);
            Assert.Contains("\"attachment_2\"", oneByOne);
            var together = SuccessfulContent(await SGRestClient.Instance.UploadFilesToProject(projectId, files));
            // Splitting on the quoted fileName key gives one piece more than there are files: the
            // two earlier uploads plus the two sent together make 4.
            Assert.Equal(4, together.Split(new[] { "\"fileName\"" }, StringSplitOptions.None).Length - 1);
        }

        /// <summary>
        /// Asserts success and returns the raw JSON so callers can search it as text.
        /// </summary>
        private static string SuccessfulContent(RestSharp.IRestResponse<ProjectResponse> response)
        {
            Assert.True(response.IsSuccessful);
            return response.Content;
        }
    }
}
