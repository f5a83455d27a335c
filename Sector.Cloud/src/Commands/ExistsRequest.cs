/*
 * Request carrying a document id, type and number, with an ExistsType value choosing ByDocId or
 * ByNumber.
 */
using System;

namespace Sector.Cloud.Commands
{
    public class ExistsRequest : Request
    {
        public Guid DocId { get; set; }
        public Guid DocType { get; set; }
        public string Number { get; set; }
        public ExistsType ExistsType { get; set; }
    }
}
