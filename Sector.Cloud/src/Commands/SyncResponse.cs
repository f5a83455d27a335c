/*
 * Response with a long MaxRowId, an int TotalChanges count, and SyncDescription entries whose
 * headers stay as strings.
 */
using Sector.Cloud.Models;

using System.Collections.Generic;


namespace Sector.Cloud.Commands
{
    public class SyncResponse : Response
    {
        public long MaxRowId { get; set; }
        public int TotalChanges { get; set; }
        public List<SyncDescription> Documents { get; set; }
    }
}
