/*
 * Exposes Unit records with code and name lookups and two orderings, and both GetById overloads
 * redirect one fixed Guid to another before reading from the base catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class UnitCatalog : GenericCatalog<Unit>
    {
		/// <summary>
		/// A request for unitIdInvalid is served with the record stored under unitId.
		/// </summary>
		private static Guid unitIdInvalid = Guid.Parse("fa82e781-ed5e-4262-85b3-2fdaa40bcd44");
		private static Guid unitId = Guid.Parse("61895b32-5d45-48e1-b0b1-5df4f2ea0a57");

        public UnitCatalog(Dictionary<Guid, Unit> dict)
            : base(dict)
        { }

        public Unit GetByCode(string code)
        {
            return GetAll().SingleOrDefault(cntr => cntr.Code == code);
        }

        public IEnumerable<Unit> GetAllOrdered()
        {
            // This overload sorts by DisplayName with no date filter, while the dated one filters
            // by StartDate/StopDate and sorts by Name.
            return GetAll().OrderBy(a => a.DisplayName);
        }

        public IEnumerable<Unit> GetAllOrdered(DateTime eventDate)
        {
            return
                GetAll().Where(item => item.StartDate <= eventDate && (item.StopDate == null || item.StopDate >= eventDate)).OrderBy(item => item.Name);
        }

        public Unit GetByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            // The match ignores case and checks four name fields; the first record in GetAll order
            // wins, and an empty name gives null.
            return GetAll().FirstOrDefault(a => string.Compare(a.NameEk, name, true) == 0 || string.Compare(a.NameNk, name, true) == 0 || string.Compare(a.Name, name, true) == 0 || string.Compare(a.DisplayName, name, true) == 0);
        }

		public override Unit GetById(Guid id)
		{
			if (id == unitIdInvalid)
				id = unitId;
			return base.GetById(id);
		}

		public override Unit GetById(Guid? id)		
		{
			if (id == unitIdInvalid)
				id = unitId;
			return base.GetById(id);
		}
	}
}
