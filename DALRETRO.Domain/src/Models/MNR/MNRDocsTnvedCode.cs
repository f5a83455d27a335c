using System;

namespace DALRETRO.Domain.Models.MNR
{
    /// <summary>
    /// TN VED group covered by a normative act of non-tariff regulation, with its dates and regimes.
    /// </summary>
    public class MNRDocsTnvedCode : EntityBase
    {
        public Guid? DocId { get; set; }
        public string GroupCode { get; set; }
        public bool? IsException { get; set; }
        public string Comment { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool? Regime { get; set; }
        public string Regimes { get; set; }
        public Guid? IdPPBegin { get; set; }
        public Guid? IdPPEnd { get; set; }
        public byte Dir { get; set; }
        public Guid? DocumentId { get; set; }
        public bool? OFlag { get; set; }
    }
}
