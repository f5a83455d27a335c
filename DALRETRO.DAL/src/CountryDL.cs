using Newtonsoft.Json;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DALRETRO.DAL.Entity;

namespace DALRETRO.DAL
{
    /// <summary>
    /// class for Country services.
    /// </summary>
    public class CountryDL : ICountry, IDisposable
    {
        #region Variables

        /// <summary>
        /// DB context
        /// </summary>
        private DALRETROEntities _dbContext;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryDL"/> class.
        /// </summary>
        public CountryDL()
        {
            // Each instance owns its own context, which is released when the instance is disposed.
            _dbContext = new DALRETROEntities();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method for Add a Country Information.
        /// </summary>
        /// <param name="_Country">Country information parameter</param>
        /// <returns>returns true if Country added successfully</returns>
        public bool AddCountry(Country _Country)
        {
            // This does not check for duplicate names; callers use IsUniqueCountry first if names
            // must stay unique.
            try
            {
                var _tblCountry = new tblCountry()
                {
                    CountryName = _Country.CountryName,
                    IsActive = _Country.IsActive,
                    UserId = _Country.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                };
                _dbContext.tblCountries.Add(_tblCountry);
                _dbContext.SaveChanges();
                return true;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Method for Update a Country Information.
        /// </summary>
        /// <param name="_Country">Country information parameter</param>
        /// <returns>returns true if Country details updated successfully</returns>
        public bool UpdateCountry(Country _Country)
        {

            try
            {
                // Find returns null for an unknown CountryId, so the next line throws and the
                // method returns false.
                var Countrys = _dbContext.tblCountries.Find(_Country.CountryId);
                // Setting the key to the value it was found by leaves it unchanged.
                Countrys.CountryId = _Country.CountryId;
                Countrys.CountryName = _Country.CountryName;
                Countrys.IsActive = _Country.IsActive;
                Countrys.UpdateUserId = _Country.UpdateUserId;
                // This writes LastUpdateDateTime, the field the download method reads back.
                Countrys.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch 
            {
                return false;
            }

        }

        /// <summary>
        /// Method for Get a Country Information.
        /// </summary>
        /// <param name="CountryId">Country id parameter</param>           
        /// <returns>returns Country details</returns>
        public Country GetCountry(int CountryId)
        {
            return _dbContext.tblCountries.Where(s => s.CountryId == CountryId).Select(s => new Country
            {
                CountryId = s.CountryId,
                CountryName = s.CountryName,
                IsActive = s.IsActive
            }).FirstOrDefault();
        }

        /// <summary>
        /// Method for Country List.
        /// </summary>
        /// <returns>returns the details of Country.</returns>
        public CountryList GetCountryList(string SearchText)
        {
            CountryList _CountryList = new CountryList();
            // Contains becomes a SQL LIKE match, so an empty search text returns every country,
            // sorted by name.
            _CountryList.CountryLists = _dbContext.tblCountries.Where(s => s.CountryName.Contains(SearchText)).Select(s => new Country
            {
                CountryId = s.CountryId,
                CountryName = s.CountryName,
                IsActive = s.IsActive,
            }).OrderBy(s => s.CountryName)
                    .ToList();
            return _CountryList;
        }
        /// <summary>
        /// Method to Get all records
        /// </summary>
        /// <returns>Returns the records</returns>
        public IEnumerable<Country> GetCountryLists(string SearchText)
        {
            // Same filter and order as GetCountryList, but returns the list directly instead of
            // wrapping it.
            return _dbContext.tblCountries.Where(s => s.CountryName.Contains(SearchText)).Select(s => new Country
            {
                CountryId = s.CountryId,
                CountryName = s.CountryName,
                IsActive = s.IsActive,
            }).OrderBy(s => s.CountryName)
                    .ToList();
        }

        /// <summary>
        /// Method for download country list.
        /// </summary>
        /// <returns>returns the details of country.</returns>
        public DataTable CountryList_Download(string SearchText)
        {
            try
            {
                CountryList _CountryList = new CountryList();
                // Unlike the other list methods, this projection also carries the audit fields so
                // they become columns in the exported table.
                _CountryList.CountryLists = _dbContext.tblCountries.Where(s => s.CountryName.Contains(SearchText)).Select(s => new Country
                {
                    CountryId = s.CountryId,
                    CountryName = s.CountryName,
                    IsActive = s.IsActive,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    LastUpdateDateTime = s.LastUpdateDateTime,
                }).OrderBy(s => s.CountryName)
                    .ToList();
                // The list is sent through JSON so Newtonsoft can build a DataTable whose columns
                // follow the Country properties.
                var strRequestString = JsonConvert.SerializeObject(_CountryList.CountryLists);
                // An empty list gives a table with no columns, because the column set comes from
                // the first row.
                DataTable jsonTable = JsonConvert.DeserializeObject<DataTable>(strRequestString);
                return jsonTable;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // On failure the caller gets null, not an empty table.
                return null;
            }
        }
        /// <summary>
        /// Method for IsUniqueCountry : validate the record exists or not
        /// </summary>
        /// <param name="CountryName">CountryName</param>
        /// <param name="CountryId">CountryId</param>
        /// <returns>return whether is exists or not</returns>
        public bool IsUniqueCountry(string CountryName, int CountryId)
        {
            int Count = 0;
            // An id of 0 means a new country, so every existing name counts as a clash.
            if (CountryId == 0)
            {
                // Both sides are trimmed and lower-cased, so " France" and "france" count as the
                // same name.
                Count = _dbContext.tblCountries.Where(s => s.CountryName.Trim().ToLower() == CountryName.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            else
            {
                // When editing, the country's own row is left out so it can keep its current name.
                Count = _dbContext.tblCountries.Where(s => s.CountryId != CountryId && s.CountryName.Trim().ToLower() == CountryName.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Method for delete Country Details.
        /// </summary>
        /// <param name="CountryId">CountryId</param>           
        /// <returns>returns true if record deleted successfully</returns>
        public bool DeleteCountry(int CountryId)
        {
            try
            {
                var _Country = _dbContext.tblCountries.Find(CountryId);
                _dbContext.tblCountries.Remove(_Country);
                _dbContext.SaveChanges();
                return true;
            }
            catch 
            {
                return false;
            }
        }
        #endregion

        #region IDisposable Support
        // To detect redundant calls to Dispose
        private bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();
                }
            }
            disposed = true;
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
