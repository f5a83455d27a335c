/*
 * Request carrying a document id, a document type id and an integer status value.
 */
using System;

namespace Sector.Cloud.Commands
{
    public class ChangeStatusRequest : Request
    {
        public Guid DocId { get; set; }
        public Guid DocType { get; set; }
        public int Status { get; set; }
    }
}
