/*
 * Carries the username, password and an Options object whose two flags default to true; LoginUser
 * posts it as JSON.
 */
namespace LanmeRex.API.RequestBodies
{
    public class LoginRequestBody
    {
        public string username { get; set; }
        public string password { get; set; }
        
        public Options options { get; set; }
    }

    public class Options
    {
        public bool multiOptionalFactorEnroll { get; set; } = true;
        public bool warnBeforePasswordExpired { get; set; } = true;
    }
}
