using System;
using System.Collections.Generic;

namespace Cat.Desktop.SDK.Models
{
    /// <summary>
    /// Carries the input for a rate lookup over a list of commodity codes. No property is checked
    /// here, and TnvedCodes may be null.
    /// </summary>
    public class MNRRequest
    {
        
        /// <summary>
        /// Returns or sets list of TNVED codes
        /// </summary>
        public List<string> TnvedCodes { get; set; }
        /// <summary>
        /// Returns or sets date
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// Returns or sets country identifier
        /// </summary>
        public Guid CountryId { get; set; }
        /// <summary>
        /// Returns or sets regime
        /// </summary>
        public string Regime { get; set; }
        /// <summary>
        /// Returns or sets direction
        /// </summary>
        public byte Direction { get; set; }
        /// <summary>
        /// Returns or sets document identifier
        /// </summary>
        public Guid DocumentId { get; set; }
        /// <summary>
        /// Returns or sets session identifier
        /// </summary>
        public Guid SessionId { get; set; }
    }
}
