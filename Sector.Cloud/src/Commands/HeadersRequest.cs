/*
 * Request with a document type id and two DateTime values, DateStart and DateFinish.
 */
using System;

namespace Sector.Cloud.Commands
{
    public class HeadersRequest : Request
    {
        public Guid DocType { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateFinish { get; set; }
    }
}
