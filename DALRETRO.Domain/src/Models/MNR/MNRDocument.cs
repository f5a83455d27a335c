using System;

namespace DALRETRO.Domain.Models.MNR
{
    /// <summary>
    /// Permit document required by a normative act of non-tariff regulation.
    /// </summary>
    public class MNRDocument : EntityBase
    {
        public Guid NormActId { get; set; }
        public string DocName { get; set; }
        public string ShortName { get; set; }
        public byte? Dir { get; set; }
        public int DocType { get; set; }
    }
}
