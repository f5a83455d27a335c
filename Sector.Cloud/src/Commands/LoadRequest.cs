/*
 * Request with document id, type, revision id and number, plus a LoadType value choosing ByDocId,
 * ByRevId or ByNumber.
 */
using System;

namespace Sector.Cloud.Commands
{
    public class LoadRequest : Request
    {
        public Guid DocId { get; set; }
        public Guid DocType { get; set; }
        public Guid RevId { get; set; }
        public LoadType LoadType { get; set; }
        public string Number { get; set; }
    }
}
