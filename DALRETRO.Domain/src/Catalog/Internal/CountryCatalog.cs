/*
 * Looks up countries held by the base catalog by Code or by Alpha2 and lists them sorted by Name.
 * A country counts only while it is valid on a given date: StartDate on or before that date, and
 * StopDate either null or on or after it. The overloads without a date use the current local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    /// <summary>
    /// Справочник стран
    /// </summary>
    public class CountryCatalog : GenericCatalog<Country>
    {
        public CountryCatalog( Dictionary<System.Guid, Country> dict ) : base( dict )
        {

        }

        public Country GetByCode( string countryCode )
        {
            DateTime eventDate = DateTime.Now;

            return GetByCode( eventDate, countryCode );
        }

        public Country GetByCode( DateTime eventDate, string countryCode )
        {
            // Both bounds are inclusive, so a country whose StopDate equals eventDate still
            // matches. SingleOrDefault throws if two entries with the code are valid on the same
            // date, as with overlapping periods.
            return GetAll().SingleOrDefault( cntr => cntr.Code == countryCode && cntr.StartDate <= eventDate && ( cntr.StopDate >= eventDate || cntr.StopDate == null ) );
        }

        public Country GetByAlpha2Code( DateTime eventDate, string countryCode )
        {
            // This uses the same validity window as GetByCode, but matches on Alpha2 instead of
            // Code.
            return GetAll().SingleOrDefault( cntr => cntr.Alpha2 == countryCode && cntr.StartDate <= eventDate && ( cntr.StopDate >= eventDate || cntr.StopDate == null ) );
        }

        public IEnumerable<Country> GetAllOrdered()
        {
            DateTime eventDate = DateTime.Now;

            return GetAllOrdered( eventDate );
        }

        public IEnumerable<Country> GetAllOrdered( DateTime eventDate )
        {
            // This applies the same inclusive window with the null-StopDate case tested first,
            // then sorts the matches by Name.
            return GetAll().Where( delegate ( Country item )
            {
                if ( item.StartDate <= eventDate && ( item.StopDate == null || item.StopDate >= eventDate ) )
                    return true;
                return false;
            } ).OrderBy( delegate ( Country item ) { return item.Name; } );
        }

    }
}
