/*
 * Passes city operations to a CityDL owned by each CityBL instance and returns every ICity result
 * unchanged. No method here takes a branch id; cities are listed by search text or by state.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class CityBL
    {
        private ICity _City;

        public CityBL()
        {
            this._City = new CityDL();
        }

        public bool AddCity(City _Cities)
        {
            return _City.AddCity(_Cities);
        }

        public bool UpdateCity(City _Cities)
        {
            return _City.UpdateCity(_Cities);
        }

        public City GetCity(int CityId)
        {
            return _City.GetCity(CityId);
        }

        public CityList GetCityList(string SearchText)
        {
            return _City.GetCityList(SearchText);
        }

        /// <summary>
        /// The scope passed with the name and city id is a state id, not a branch id as in most
        /// other uniqueness checks.
        /// </summary>
        public bool IsUniqueCity(string CityName, int CityId, int StateId)
        {
            return _City.IsUniqueCity(CityName, CityId, StateId);
        }

        public bool DeleteCity(int CityId)
        {
            return _City.DeleteCity(CityId);
        }

        public System.Data.DataTable CityList_Download(string SearchText)
        {
            return _City.CityList_Download(SearchText);
        }

        /// <summary>
        /// The plural GetCityLists returns IEnumerable&lt;City&gt; from search text, while
        /// GetCityList returns the CityList wrapper.
        /// </summary>
        public IEnumerable<City> GetCityLists(string SearchText)
        {
            return _City.GetCityLists(SearchText);
        }

        public IEnumerable<City> FillCityLists(int StateId)
        {
            return _City.FillCityLists( StateId);
        }
    }
}
