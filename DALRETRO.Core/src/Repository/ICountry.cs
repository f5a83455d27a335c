/*
 * Declares a disposable contract for saving, finding, checking and exporting country records. None
 * of its calls take a branch id, unlike most sibling contracts in this namespace.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface ICountry : IDisposable
    {
        bool AddCountry(Country _Country);
        bool UpdateCountry(Country _Country);
        Country GetCountry(int CountryId);
        CountryList GetCountryList(string SearchText);
        bool IsUniqueCountry(string CountryName, int CountryId);
        bool DeleteCountry(int CountryId);
        DataTable CountryList_Download(string SearchText);
        /// <summary>
        /// Takes the same search text as GetCountryList but yields plain Country items instead of a
        /// CountryList.
        /// </summary>
        IEnumerable<Country> GetCountryLists(string SearchText);
    }
}
