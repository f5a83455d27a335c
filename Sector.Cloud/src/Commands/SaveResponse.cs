/*
 * Response returning a single Revision model in addition to the base result fields.
 */
using Sector.Cloud.Models;

namespace Sector.Cloud.Commands
{
    public class SaveResponse : Response
    {
        public Revision Revision { get; set; }
    }
}
