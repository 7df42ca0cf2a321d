/*
 * Holds the new jwt, refresh token and lifetime that RefreshToken stores.
 */
namespace LanmeRex.API.Responses
{
    class RefreshTokenResponse
    {
        public string jwt { get; set; }
        public string refreshToken { get; set; }  
        public int expiresIn { get; set; }
    }
}
