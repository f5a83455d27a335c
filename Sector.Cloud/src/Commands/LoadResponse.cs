/*
 * Internal to the assembly, this response returns the document as a raw string rather than the
 * Document model.
 */
namespace Sector.Cloud.Commands
{
    internal class LoadResponse : Response
    {
        public string Document { get; set; }
    }
}
