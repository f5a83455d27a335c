/*
 * Exposes UnitEEC records with an exact-code lookup and ShortName or Name orderings, and overrides
 * both GetById overloads to read Dict directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class UnitEECCatalog : GenericCatalog<UnitEEC>
    {
        public UnitEECCatalog(Dictionary<Guid, UnitEEC> dict)
            : base(dict)
        { }

        public UnitEEC GetByCode(string code)
        {
            // SingleOrDefault throws if codes repeat.
            return GetAll().SingleOrDefault(cntr => cntr.Code == code);
        }

        public IEnumerable<UnitEEC> GetAllOrdered()
        {
            return GetAll().OrderBy(a => a.ShortName);
        }

        public IEnumerable<UnitEEC> GetAllOrdered(DateTime eventDate)
        {
            return
                GetAll().Where(item => item.BeginDate <= eventDate && (item.EndDate == null || item.EndDate >= eventDate)).OrderBy(item => item.Name);
        }

	    public override UnitEEC GetById(Guid? id)
	    {
		    // A null id gives null.
		    if (!id.HasValue)
		    {
			    return null;
		    }
		    // A present id goes through the Guid overload below.
		    return GetById(id.Value);
	    }

		public override UnitEEC GetById(Guid id)
		{
			UnitEEC unitEEC;
			// An absent id gives null instead of reaching the base lookup.
			if (Dict.TryGetValue(id, out unitEEC))
			{
				return unitEEC;
			}
			return null;
		}
	}
}
