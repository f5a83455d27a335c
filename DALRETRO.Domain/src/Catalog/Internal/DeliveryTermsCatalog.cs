/*
 * Serves delivery terms from a plain list passed in by the caller rather than from the Guid-keyed
 * base catalog. Entries are told apart by the pair of ID and Lang. GetAllOrdered keeps terms valid
 * on a date and sorts them by Code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    /// <summary>
    /// Справочник условий поставки
    /// </summary>
    public class DeliveryTermsCatalog
    {
        private readonly List<DeliveryTerms> list;

        public DeliveryTermsCatalog(List<DeliveryTerms> list)
        {
            this.list = list;
        }

        public List<DeliveryTerms> GetAll()
        {
            // The same list instance given to the constructor is returned, not a copy, so changes
            // the caller makes to it change the catalog.
            return list;
        }

        public DeliveryTerms GetByCode(string code)
        {
            // The match ignores case, and FirstOrDefault returns the first hit without failing
            // when codes repeat across languages.
            return list.FirstOrDefault(a => string.Compare(a.Code, code, true) == 0);
        }

        public DeliveryTerms GetByID(int? id, int? lang)
        {
            // If either key part is missing, the result is null.
            if (!id.HasValue || !lang.HasValue)
                return null;
            // Both parts must match, so one ID can carry several entries in different languages.
            return list.FirstOrDefault(a => a.ID == id.Value && a.Lang == lang.Value);
        }

        public IEnumerable<DeliveryTerms> GetAllOrdered()
        {
            DateTime eventDate = DateTime.Now;

            return GetAllOrdered( eventDate );
        }

        public IEnumerable<DeliveryTerms> GetAllOrdered( DateTime eventDate )
        {
            return GetAll().Where( delegate ( DeliveryTerms item )
            {
                // BeginDate is inclusive, and EndDate is inclusive or open when null.
                if ( item.BeginDate <= eventDate && ( item.EndDate == null || item.EndDate >= eventDate ) )
                    return true;
                return false;
            } ).OrderBy( delegate ( DeliveryTerms item ) { return item.Code; } );
        }
    }
}
