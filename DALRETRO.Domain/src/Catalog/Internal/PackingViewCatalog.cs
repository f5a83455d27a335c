/*
 * Adds to the generic catalog a lookup of packing views by code and a listing, sorted by code, of
 * the views valid on a given date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class PackingViewCatalog : GenericCatalog<PackingView>
    {
        public PackingViewCatalog(Dictionary<Guid, PackingView> dict) : base(dict)
        {
        }

        public PackingView GetByCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            // Only the input is trimmed and upper-cased, and the stored Code is compared as it is,
            // so a stored code must already be upper-case to match. Null or empty input returns
            // null.
            code = code.Trim().ToUpper();
            return GetAll().FirstOrDefault(a => a.Code == code);

        }

        public new IEnumerable<PackingView> GetAllOrdered()
        {
            return GetAllOrdered(DateTime.Now);
        }

        public IEnumerable<PackingView> GetAllOrdered(DateTime eventDate)
        {
            // Both date bounds are inclusive, and a null EndDate means no end. The parameterless
            // overload passes the current time.
            return GetAll().Where(item => item.BeginDate <= eventDate && (item.EndDate == null || item.EndDate >= eventDate)).OrderBy(a => a.Code);
        }
    }
}
