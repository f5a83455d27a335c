using System;

namespace DALRETRO.Domain.Models.MNR
{
    /// <summary>
    /// Temporary row of a session that lists the TN VED codes of a document for a non-tariff regulation query.
    /// </summary>
    public class MNRTempProduct : EntityBase
    {
        public string TnvedCode { get; set; }
        public Guid DocumentID { get; set; }
        public Guid SessionID { get; set; }
    }
}
