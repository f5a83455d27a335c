/*
 * Holds one normative act of non-tariff regulation as plain auto properties, optionally under a
 * parent act; since the setters raise no notifications, editing them leaves the inherited State as
 * it was.
 */
using System;

namespace DALRETRO.Domain.Models.MNR
{
    /// <summary>
    /// Normative act of non-tariff regulation (measures of non-tariff regulation).
    /// </summary>
    public class MNRNormAct : EntityBase
    {
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        public string Nomer { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Description { get; set; }
        public byte Dir { get; set; }
        public Guid? CountryId { get; set; }
        public string URL { get; set; }
    }
}
