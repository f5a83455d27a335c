/*
 * Stores one language's set of names for a Unit. Unit's Name, NameEk, NameNk and DisplayName read
 * these fields from the row matching its ID.
 */
using System;

namespace DALRETRO.Domain.Models.Catalogs
{
    public class UnitValue : EntityBase
    {
        public Guid OwnerId { get; set; }
        public Guid LanguageId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string NameNk { get; set; }
        public string NameEk { get; set; }

        public Language Language { get; set; }
        public Unit Unit { get; set; }
    }
}
