/*
 * Wraps the stored refresh token that RefreshToken posts as JSON.
 */
namespace LanmeRex.API.RequestBodies
{
    class RefreshTokenRequestBody
    {
        public string token { get; set; }
    }
}
