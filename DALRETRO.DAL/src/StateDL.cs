/*
 * Keeps states, each belonging to a country rather than a branch: add, edit, a per-country
 * uniqueness check on the name, several list queries, export and delete. All of them share one
 * Entity Framework context opened in the constructor and closed by Dispose. Writes copy the State
 * model onto a tblState row, stamp Central European time and report failure as false rather than
 * throwing. GetStateList joins the country table to add country names, while the other list
 * queries read the state table alone. The export is the only read that catches errors; it returns
 * null on failure.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace DALRETRO.DAL
{
    public class StateDL : IState, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Lives as long as the object; UpdateState modifies the tracked entity returned by Find,
        /// and SaveChanges on this same context persists it.
        /// </summary>
        private DALRETROEntities _dbContext;
        #endregion

        /// <summary>
        /// Makes sure the context is disposed only once.
        /// </summary>
        private bool disposed = false;

        #region Constructor
        public StateDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #endregion

        #region Insert
        /// <summary>
        /// StateId is left for the database to assign, and no uniqueness check runs here; an
        /// exception from the time zone lookup or SaveChanges returns false.
        /// </summary>
        public bool AddState(State _state)
        {
            try
            {
                tblState _tblState = new tblState
                {
                    CountryId = _state.CountryId,
                    StateName = _state.StateName,
                    IsActive = _state.IsActive,
                    UserId = _state.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                };

                _dbContext.tblStates.Add(_tblState);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Update
        public bool UpdateState(State _state)
        {
            try
            {
                // Find yields null for an unknown id, the next assignment throws, and the method
                // returns false without saving; this table records the edit time in
                // LastUpdateDateTime.
                var _DbState = _dbContext.tblStates.Find(_state.StateId);
                _DbState.CountryId = _state.CountryId;
                _DbState.StateName = _state.StateName;
                _DbState.IsActive = _state.IsActive;
                _DbState.UpdateUserId = _state.UpdateUserId;
                _DbState.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Get By Id
        public State GetState(int StateId)
        {
            // Only id, name and country are read; the method returns null when no state has the
            // id.
            return (_dbContext.tblStates.Where(s => s.StateId == StateId).Select(s => new State
            {
                StateId = s.StateId,
                StateName = s.StateName,
                CountryId = s.CountryId,
            })).FirstOrDefault();
        }
        #endregion

        #region Check IsUnique 
        /// <summary>
        /// StateId 0 treats the name as new, so every state of the country counts; a nonzero id
        /// excludes that state so it can keep its own name. Names match after trimming and
        /// lowercasing, and the same name is allowed under different countries. For example,
        /// "Bavaria" already in country 5 makes " bavaria" for country 5 return false, while the
        /// same name for country 6 returns true.
        /// </summary>
        public bool IsUniqueState(string StateName, int CountryId, int StateId)
        {
            int cnt = 0;
            if (StateId == 0)
            {
                cnt = _dbContext.tblStates.Where(s => s.StateName.Trim().ToLower() == StateName.Trim().ToLower() && s.CountryId == CountryId).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            else
            {
                cnt = _dbContext.tblStates.Where(s => s.StateId != StateId && s.StateName.Trim().ToLower() == StateName.Trim().ToLower() && s.CountryId == CountryId).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Lists the states whose name contains the text, with their country name, sorted by
        /// country and state.
        /// </summary>
        public StateList GetStateList(string SearchText)
        {
            StateList _stateList = new StateList();
            // The inner join drops any state whose CountryId has no row in tblCountries; the rows
            // are then sorted by country name and then by state name, across all countries.
            _stateList.StateLists = (from s in _dbContext.tblStates
                                     join co in _dbContext.tblCountries on s.CountryId equals co.CountryId
                                     where s.StateName.Contains(SearchText)
                                     select new State
                                     {
                                         StateId = s.StateId,
                                         CountryId = s.CountryId,
                                         StateName = s.StateName,
                                         IsActive = s.IsActive,
                                         CountryName = co.CountryName
                                     }).OrderBy(s => s.CountryName).ThenBy(s => s.StateName).ToList();
            return _stateList;
        }
        #region Serialize Collection Using JSON
        /// <summary>
        /// Unlike GetStateList, this query has no join, so CountryName is not filled and rows are
        /// sorted only by state name.
        /// </summary>
        public System.Data.DataTable StateList_Download(string SearchText)
        {
            try
            {
                StateList _stateList = new StateList();
                _stateList.StateLists = (_dbContext.tblStates.Where(s => s.StateName.Contains(SearchText)).Select(s => new State
                {
                    StateId = s.StateId,
                    CountryId = s.CountryId,
                    StateName = s.StateName,
                    IsActive = s.IsActive,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    LastUpdateDateTime = s.LastUpdateDateTime,

                }).OrderBy(s => s.StateName)).ToList();
                // Converting to JSON and reading it back as a DataTable gives one column per JSON
                // property of State and one row per state.
                string _list = JsonConvert.SerializeObject(_stateList.StateLists);
                DataTable _dataTable = JsonConvert.DeserializeObject<DataTable>(_list);
                return _dataTable;
            }
            catch (Exception ex)
            {
                // The message is only written to the console, and the caller receives null instead
                // of a table, so it must check for null.
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        #endregion

        #region List
        /// <summary>
        /// Returns the states of every country whose name contains SearchText, with only id and
        /// name filled, sorted by name.
        /// </summary>
        public IEnumerable<State> GetStateLists(string SearchText)
        {
            return (_dbContext.tblStates.Where(s => s.StateName.Contains(SearchText)).Select(s => new State
            {
                StateId = s.StateId,
                StateName = s.StateName,

            }).OrderBy(s => s.StateName)).ToList();
        }
        #endregion

        #region Fill State Lookup
        /// <summary>
        /// Fills a lookup with the states of one country; there is no IsActive filter, so inactive
        /// states are listed as well.
        /// </summary>
        public IEnumerable<State> FillStateLists(int CountryId)
        {
            return (_dbContext.tblStates.Where(s => s.CountryId == CountryId).Select(s => new State
            {
                StateId = s.StateId,
                StateName = s.StateName,

            }).OrderBy(s => s.StateName)).ToList();
        }
        #endregion

        #region Delete
        public bool DeleteState(int StateId)
        {
            try
            {
                // If the id is unknown, Remove gets null; any exception from Remove or SaveChanges
                // is caught and reported as false.
                var _DbState = _dbContext.tblStates.Find(StateId);
                _dbContext.tblStates.Remove(_DbState);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion Delete


        #region IDisposal Members
        /// <summary>
        /// The context is disposed only on the Dispose(true) path; disposed is set on either path,
        /// so a repeated call does nothing.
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
            // Cleanup is complete, so the runtime is told not to queue this object for
            // finalization.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
