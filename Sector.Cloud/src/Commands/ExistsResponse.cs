/*
 * Response with an IsExists flag, plus a Document and a Revision model from Sector.Cloud.Models.
 */
using Sector.Cloud.Models;

namespace Sector.Cloud.Commands
{
    public class ExistsResponse : Response
    {
        public bool IsExists { get; set; }
        public Document Document { get; set; }
        public Revision LastRevision { get; set; }
    }
}
