using Cat.Desktop.SDK.Enums;
using System;
using System.Collections.Generic;

namespace Cat.Desktop.SDK.Models
{
    /// <summary>
    /// Keys pairs each code with the caller's correlation id, which comes back on each result. The
    /// country is the separate CountryId property.
    /// </summary>
    public class RateByTnvedRequest
    {
        public List<(Guid correlationId, string tnvedCode)> Keys { get; set; }
        public DateTime Date { get; set; }
        public RateByTnvedQueryType QueryType { get; set; }
        public Guid DocumentID { get; set; }
        public Guid SessionID { get; set; }
        public Guid CountryId { get; set; }
    }
}
