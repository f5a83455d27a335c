/*
 * Declares city data access: add, update, delete, fetch one, search by text without a branch,
 * export a DataTable, list matches, and list a state's cities.
 */
using System;
using System.Collections.Generic;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface ICity : IDisposable
    {
        bool AddCity(City _City);
        bool UpdateCity(City _City);
        City GetCity(int CityId);
        CityList GetCityList(string SearchText);
        /// <summary>
        /// Uniqueness is checked within a StateId, so the same city name can exist in different
        /// states.
        /// </summary>
        bool IsUniqueCity(string CityName, int CityId, int StateId);
        bool DeleteCity(int CityId);
        DataTable CityList_Download(string SearchText);
        IEnumerable<City> GetCityLists(string SearchText);
        IEnumerable<City> FillCityLists(int StateId);
    }
}
