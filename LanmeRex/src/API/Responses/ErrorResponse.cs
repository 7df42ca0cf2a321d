/*
 * Shape of an error reply body holding one message string.
 */
namespace LanmeRex.API.Responses
{
    class ErrorResponse
    {
        public string message { get; set; }

    }
}
