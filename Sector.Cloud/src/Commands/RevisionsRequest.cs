/*
 * Request with a document id, type and number, and a RevisionType value choosing ByDocId or
 * ByNumber.
 */
using System;


namespace Sector.Cloud.Commands
{
    public class RevisionsRequest : Request
    {
        public Guid DocId { get; set; }
        public Guid DocType { get; set; }
        public string Number { get; set; }
        public RevisionType RevisionType { get; set; }
    }
}
