/*
 * SyncDescription keeps the header as a string, SyncHeaders<T> holds a typed header, and
 * SyncResult<T> collects SyncHeaders<T> entries with MaxRowId and TotalChanges.
 */
using System.Collections.Generic;

namespace Sector.Cloud.Models
{
    public class SyncDescription
    {
        public int Status { get; set; }
        public string Header { get; set; }
        public Revision LastRevision { get; set; }
    }

    public class SyncHeaders<T>
    {
        public int Status { get; set; }
        public T Header { get; set; }
        public Revision LastRevision { get; set; }
    }

    public class SyncResult<T>
    {

        public SyncResult()
        {
            // Headers starts as an empty list, so callers can add entries without a null check.
            Headers = new List<SyncHeaders<T>>();
        }

        public long MaxRowId { get; set; }
        public int TotalChanges { get; set; }
        public List<SyncHeaders<T>> Headers { get; set; }
    }
}
