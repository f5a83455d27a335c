/*
 * Lists the document codes held by the base catalog that are valid on a date, meaning StartDate is
 * on or before the date and StopDate is null or on or after it. The list is sorted by Code. The
 * overload without a date uses the current local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class DocumentCodeCatalog : GenericCatalog<DocumentCode>
    {

        public DocumentCodeCatalog( Dictionary<System.Guid, DocumentCode> dict ) : base( dict )
        {


        }

        public IEnumerable<DocumentCode> GetAllOrdered()
        {
            DateTime eventDate = DateTime.Now;

            return GetAllOrdered( eventDate );
        }

        public IEnumerable<DocumentCode> GetAllOrdered( DateTime eventDate )
        {
            return GetAll().Where( delegate ( DocumentCode item )
            {
                // Both bounds are inclusive, so a code whose StopDate equals eventDate is still
                // included.
                if ( item.StartDate <= eventDate && ( item.StopDate == null || item.StopDate >= eventDate ) )
                    return true;
                return false;
            } ).OrderBy( delegate ( DocumentCode item ) { return item.Code; } );
        }

    }
}
