/*
 * Exposes Unit records from the base dictionary, with an exact-code lookup and Name-ordered
 * listings that apply no date filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class Unit1CCatalog : GenericCatalog<Unit>
    {
        public Unit1CCatalog(Dictionary<Guid, Unit> dict)
            : base(dict)
        { }

        public Unit GetByCode(string code)
        {
            // SingleOrDefault throws if codes repeat.
            return GetAll().SingleOrDefault(cntr => cntr.Code == code);
        }

        public IEnumerable<Unit> GetAllOrdered()
        {
            return GetAll().OrderBy(a => a.Name);
        }

        public IEnumerable<Unit> GetAllOrdered(DateTime eventDate)
        {
            // eventDate is ignored, so the result matches the parameterless overload.
            return
                GetAll().OrderBy(a => a.Name);
        }
    }
}
