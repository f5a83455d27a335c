/*
 * Adds to the generic catalog a search for a regime by direction and code, and a listing sorted by
 * DirectCode and then Code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class GtdRegimeCatalog : GenericCatalog<GtdRegime>
    {
        public GtdRegimeCatalog(Dictionary<Guid, GtdRegime> dict) : base(dict)
        {
        }

        public GtdRegime FindRegime(GtdDirectionEnum direction, int code)
        {
            // Direction is stored as a byte, so the enum is cast before comparing. Returns null
            // when nothing matches.
            return GetAll().FirstOrDefault(r => r.Direction == (byte)direction && r.Code == code);
        }

        /// <summary>
        /// This hides the base method rather than overriding it, so a call through a GenericCatalog
        /// reference gets the unsorted list.
        /// </summary>
        public new IEnumerable<GtdRegime> GetAllOrdered()
        {
            return GetAll().OrderBy(a => a.DirectCode).ThenBy(a => a.Code);
        }
    }
}
