/*
 * Looks up currencies held by the base catalog by Code or by Alpha3, and lists the ones valid on a
 * date. A currency is valid when BeginDate is on or before the date and EndDate is null or on or
 * after it. The list is sorted by OrderView. Lookups by code ignore the validity dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    /// <summary>
    /// Справочник валют
    /// </summary>
    public class CurrencyCatalog : GenericCatalog<Currency>
    {
        public CurrencyCatalog( Dictionary<System.Guid, Currency> dict ) : base( dict )
        {

        }

        public Currency GetByCode( string currencyCode )
        {
            // There is no date filter here. SingleOrDefault returns null when nothing matches and
            // throws when several currencies share the code.
            return GetAll().SingleOrDefault( cntr => cntr.Code == currencyCode );
        }
        /// <summary>
        /// Получение валюты по коду
        /// </summary>
        /// <param name="alpha3Code">Символьный код ISO 4217</param>
        /// <returns></returns>
        public Currency GetByAlpha3Code( string alpha3Code )
        {
            // An empty string is rejected with ArgumentNullException, just like null.
            if ( string.IsNullOrEmpty( alpha3Code ) )
            {
                throw new ArgumentNullException( nameof( alpha3Code ) );
            }
            // Only the argument is upper-cased, so "usd" finds a stored "USD", but a stored Alpha3
            // in lower case never matches.
            return GetAll().SingleOrDefault( cntr => cntr.Alpha3 == alpha3Code.ToUpper() );
        }

        public IEnumerable<Currency> GetAllOrdered()
        {
            DateTime eventDate = DateTime.Now;

            return GetAllOrdered( eventDate );
        }

        public IEnumerable<Currency> GetAllOrdered( DateTime eventDate )
        {
            return GetAll().Where( delegate ( Currency item )
            {
                // Both ends are inclusive, so a currency whose EndDate equals eventDate is still
                // listed.
                if ( item.BeginDate <= eventDate && ( item.EndDate == null || item.EndDate >= eventDate ) )
                    return true;
                return false;
            } ).OrderBy( delegate ( Currency item ) { return item.OrderView; } );
        }

    }
}
