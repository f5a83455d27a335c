/*
 * Wraps country maintenance by forwarding each call to a CountryDL built in the constructor and
 * returning the ICountry result unchanged. None of its methods takes a branch id.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class CountryBL
    {
        private ICountry _Country;

        public CountryBL()
        {
            this._Country = new CountryDL();
        }

        public bool AddCountry(Country _Countries)
        {
            return _Country.AddCountry(_Countries);
        }

        public bool UpdateCountry(Country _Countries)
        {
            return _Country.UpdateCountry(_Countries);
        }

        public Country GetCountry(int CountryId)
        {
            return _Country.GetCountry(CountryId);
        }

        /// <summary>
        /// Returns the CountryList wrapper, whereas GetCountryLists with the same search text
        /// returns IEnumerable&lt;Country&gt;.
        /// </summary>
        public CountryList GetCountryList(string SearchText)
        {
            return _Country.GetCountryList(SearchText);
        }

        /// <summary>
        /// Only the name and the country id go to the data layer, with no branch or other scope,
        /// and its bool is returned as is.
        /// </summary>
        public bool IsUniqueCountry(string CountryName, int CountryId)
        {
            return _Country.IsUniqueCountry(CountryName, CountryId);
        }

        public bool DeleteCountry(int CountryId)
        {
            return _Country.DeleteCountry(CountryId);
        }

        public System.Data.DataTable CountryList_Download(string SearchText)
        {
            return _Country.CountryList_Download(SearchText);
        }

        public IEnumerable<Country> GetCountryLists(string SearchText)
        {
            return _Country.GetCountryLists(SearchText);
        }
    }
}
