/*
 * Response that adds a single boolean Result to the base result code and error message.
 */
namespace Sector.Cloud.Commands
{
    public class ChangeStatusResponse : Response
    {
        public bool Result { get; set; }
    }
}
