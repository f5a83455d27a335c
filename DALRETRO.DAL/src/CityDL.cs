/*
 * Stores and queries city rows, each tied to a state through StateId, mapping between the tblCity
 * entity and the City model. Every instance creates its own DALRETROEntities context, shares it
 * across all methods and releases it in Dispose. Writes return false on any exception. Reads let
 * query errors through, except the download, which returns null. Name uniqueness is checked within
 * one state, and the main list query joins state and country to add their names.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Transactions;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;

namespace DALRETRO.DAL
{
    public class CityDL : ICity, IDisposable
    {
        #region Property 
        DALRETROEntities _dbContext;
        private bool disposed = false;

        public CityDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #endregion

        #region Method

        #region CityAddUpdateDelete

        /// <summary>
        /// Inserts a city built from the model, copying CityId from the input as well, and stamps
        /// InsertedDateTime with the host time converted to Central European Standard Time; any
        /// exception, including an unknown zone id on the host, gives false.
        /// </summary>
        public bool AddCity(City _City)
        {
            try
            {
                tblCity _tblCity = new tblCity()
                {
                    StateId = _City.StateId,
                    CityId = _City.CityId,
                    CityName = _City.CityName,
                    IsActive = _City.IsActive,
                    UserId = _City.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(System.DateTime.Now, "Central European Standard Time")
                };
                _dbContext.tblCities.Add(_tblCity);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        public bool UpdateCity(City _City)
        {
            try
            {
                // For an unknown CityId, Find returns null and the next assignment throws, so the
                // method returns false. The key is then set to the same value it was found by,
                // which leaves it unchanged.
                tblCity _tblCity = _dbContext.tblCities.Find(_City.CityId);
                _tblCity.CityId = _City.CityId;
                _tblCity.StateId = _City.StateId;
                _tblCity.CityName = _City.CityName;
                _tblCity.IsActive = _City.IsActive;
                // The update writes UpdateUserId and LastUpdateDateTime, leaving UserId and
                // InsertedDateTime as inserted.
                _tblCity.UpdateUserId = _City.UpdateUserId;
                _tblCity.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        #endregion

        #region CityGet

        /// <summary>
        /// Returns only id, name and state of one city, or null when none matches.
        /// </summary>
        public City GetCity(int CityId)
        {
            return _dbContext.tblCities.Where(s => s.CityId == CityId).Select(s => new City()
            {
                CityId = s.CityId,
                CityName = s.CityName,
                StateId = s.StateId
            }).FirstOrDefault();
        }


        #endregion

        #region IsUnique

        /// <summary>
        /// True when no other city of the same state has the name after trimming and lowercasing.
        /// CityId 0 counts every city of the state, and any other id skips that city's own row.
        /// Example: with Springfield stored as id 4 in state 2, checking " springfield " in state 2
        /// returns false with id 0 and true with id 4. The same name in another state never
        /// conflicts.
        /// </summary>
        public bool IsUniqueCity(string CityName, int CityId, int StateId)
        {
            int isNameExist = 0;
            if (CityId == 0)
            {
                isNameExist = _dbContext.tblCities.Where(s => s.CityName.Trim().ToLower() == CityName.Trim().ToLower() && s.StateId == StateId).Count();

                if (isNameExist == 0)
                {
                    return true;
                }
            }
            else
            {
                isNameExist = _dbContext.tblCities.Where(s => s.StateId == StateId && s.CityId != CityId && s.CityName.Trim().ToLower() == CityName.Trim().ToLower()).Count();

                if (isNameExist == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region CityDelete
        /// <summary>
        /// Removes one city and saves at once; an unknown id makes Find return null, Remove throws
        /// and false is returned.
        /// </summary>
        public bool DeleteCity(int CityId)
        {
            try
            {
                tblCity _tblCity = _dbContext.tblCities.Find(CityId);
                _dbContext.tblCities.Remove(_tblCity);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }
        #endregion

        #region CityGetDownload

        /// <summary>
        /// Lists the cities whose name contains the text, with their state and country names,
        /// sorted by country, state and city.
        /// </summary>
        public CityList GetCityList(string SearchText)
        {
            CityList _CityList = new CityList();
            // The joins are inner joins, so a city whose state, or whose state's country, has no
            // matching row is left out of this list; an empty SearchText matches every city with a
            // non-null name.
            _CityList.CityLists = (from s in _dbContext.tblCities
                                   join st in _dbContext.tblStates on s.StateId equals st.StateId
                                   join co in _dbContext.tblCountries on st.CountryId equals co.CountryId
                                   where s.CityName.Contains(SearchText)
                                   select new City
                                   {
                                       CityId = s.CityId,
                                       StateId = s.StateId,
                                       CityName = s.CityName,
                                       IsActive = s.IsActive,
                                       StateName = st.StateName,
                                       CountryName = co.CountryName
                                   }).OrderBy(s => s.CountryName).ThenBy(s => s.StateName).ThenBy(s => s.CityName).ToList();
            return _CityList;
        }
        public DataTable CityList_Download(string SearchText)
        {
            try
            {
                CityList _CityList = new CityList();

                // Unlike the list query, this one has no joins, sorts by city name only and adds
                // the audit columns; the JSON round trip then builds a DataTable whose columns
                // follow the City property names.
                _CityList.CityLists = _dbContext.tblCities.Where(s => s.CityName.Contains(SearchText)).Select(s => new City()
                {
                    CityId = s.CityId,
                    StateId = s.StateId,
                    CityName = s.CityName,
                    IsActive = s.IsActive,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    LastUpdateDateTime = s.LastUpdateDateTime
                }).OrderBy(s => s.CityName).ToList();

                var Json = JsonConvert.SerializeObject(_CityList.CityLists);

                DataTable table = JsonConvert.DeserializeObject<DataTable>(Json);

                return table;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Errors are printed to the console and turned into a null table.
                return null;
            }

        }

        #endregion

        #region CityGetList

        /// <summary>
        /// Cities whose name contains the text, with only id and name, sorted by name and
        /// materialized before returning; neither a state filter nor an IsActive filter is applied.
        /// </summary>
        public IEnumerable<City> GetCityLists(string SearchText)
        {
            return _dbContext.tblCities.Where(s => s.CityName.Contains(SearchText)).Select(s => new City
            {
                CityId = s.CityId,
                CityName = s.CityName
            }).OrderBy(s => s.CityName).ToList();
        }

        #endregion

        #region FillCity

        /// <summary>
        /// All cities of one state, inactive ones included, with only id and name, sorted by name.
        /// </summary>
        public IEnumerable<City> FillCityLists(int StateId)
        {
            return _dbContext.tblCities.Where(s => s.StateId == StateId).Select(s => new City
            {
                CityId = s.CityId,
                CityName = s.CityName
            }).OrderBy(s => s.CityName).ToList();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the context on the first call with disposing true only; the flag is set on
        /// every call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();
                }
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}
