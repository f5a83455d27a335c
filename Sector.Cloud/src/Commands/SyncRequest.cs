/*
 * Request with a document type, a long RowId, and integer Page and Portion values.
 */
using System;


namespace Sector.Cloud.Commands
{
    public class SyncRequest : Request
    {
        public Guid DocType { get; set; }
        public long RowId { get; set; }
        public int Page { get; set; }
        public int Portion { get; set; }
    }
}
