using System;

namespace DALRETRO.Domain.Models.Rates
{
    /// <summary>
    /// Temporary row of a session that lists the TN VED codes of a document for a rate query.
    /// </summary>
    public class RateTempProduct : EntityBase
    {
        public string TnvedCode { get; set; }
        public Guid DocumentID { get; set; }
        public Guid SessionID { get; set; }
    }
}
