using Cat.Desktop.SDK.Enums;
using System;
using System.Collections.Generic;

namespace Cat.Desktop.SDK.Models
{
    /// <summary>
    /// Keys pairs each code with a country. A separate CountryId property also exists, and nothing
    /// here relates the two.
    /// </summary>
    public class RateByTnvedRequest
    {
        public List<(Guid countryId, string tnvedCode)> Keys { get; set; }
        public DateTime Date { get; set; }
        public RateByTnvedQueryType QueryType { get; set; }
        public Guid DocumentID { get; set; }
        public Guid SessionID { get; set; }
        public Guid CountryId { get; set; }
    }
}
