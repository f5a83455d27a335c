/*
 * Base class for the response commands, pairing a ResultCode with an ErrorMessage string.
 */
namespace Sector.Cloud.Commands
{
    public class Response
    {
        public ResultCode ResultCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
