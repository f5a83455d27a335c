/*
 * Empty base class that the request commands derive from; its parameterless constructor does
 * nothing.
 */
namespace Sector.Cloud.Commands
{
    public class Request
    {

        public Request()
        {
        }

    }
}
