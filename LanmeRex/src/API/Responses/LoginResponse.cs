/*
 * Holds the app service's jwt, refresh token and lifetime in seconds, and the identity service's
 * session token.
 */
namespace LanmeRex.API.Responses
{
    public class LoginResponse
    {
        public string jwt { get; set; }
        public string refreshToken { get; set; }
        public int expiresIn { get; set; }
    }

    public class OktaLoginResponse
    {
        public string sessionToken { get; set; }
        
    }
}
