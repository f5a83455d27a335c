/*
 * Lists preferences of one kind that have Kaz set to true, sorted by code, and can limit them to
 * those valid on a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class PreferenceCatalog : GenericCatalog<Preference>
    {
        public PreferenceCatalog(Dictionary<Guid, Preference> dict) : base(dict)
        {
        }

        public IEnumerable<Preference> GetByKind(PreferenceKind kind, DateTime eventDate)
        {
            // BeginDate and EndDate are inclusive, and a null EndDate leaves the entry open. Kind
            // is stored as an int, which is why the enum is cast.
            return GetAll().Where(e => e.Kind == (int)kind && e.Kaz == true && e.BeginDate <= eventDate && (e.EndDate >= eventDate || e.EndDate == null)).OrderBy(e => e.Code);
        }

        public IEnumerable<Preference> GetByKind(PreferenceKind kind)
        {
            // Applies the same filter without any date check.
            return GetAll().Where(e => e.Kind == (int)kind && e.Kaz == true).OrderBy(e => e.Code);
        }
    }
}
