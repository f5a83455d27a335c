/*
 * Reads and writes destination rows for a branch through one Entity Framework context that each
 * instance owns from construction until Dispose. Adds and updates copy a Destination onto a
 * tblDestination, stamp the current clock converted to Central European time, save immediately and
 * return a bool, with any exception reported as false. Queries project rows into new Destination
 * objects, filtered by branch, with a name substring for searches and by the active flag for the
 * short overload. Name clashes are checked only by IsUniqueDestination, which callers run before
 * writing. The export method builds a DataTable from the same data and returns null when anything
 * fails.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace DALRETRO.DAL
{
    public class DestinationDL : IDestination, IDisposable
    {
        /// <summary>
        /// Shared by all methods; entities found here stay tracked, so later SaveChanges calls
        /// persist edits made to them.
        /// </summary>
        private DALRETROEntities _dbContext;
        public DestinationDL()
        {
            _dbContext = new DALRETROEntities();
        }

        public bool AddDestination(Destination _Destination)
        {
            try
            {
                // The caller's DestinationId is copied onto the new row, together with name, flag,
                // branch and creating user. Whether the stored key keeps that value depends on how
                // the table's key is configured.
                tblDestination oDestination = new tblDestination
                {
                    DestinationId = _Destination.DestinationId,
                    DestinationName = _Destination.DestinationName,
                    IsActive = _Destination.IsActive,
                    BranchId = _Destination.BranchId,
                    UserId = _Destination.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };

                _dbContext.tblDestinations.Add(oDestination);
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                // Every exception from mapping or saving ends here, so a rejected insert gives
                // false with no detail.
                return false;
            }
        }
        public bool UpdateDestination(Destination _Destination)
        {
            try
            {
                // Find returns null for an unknown id, making the next assignment throw, and the
                // method then returns false.
                tblDestination oDestination = _dbContext.tblDestinations.Find(_Destination.DestinationId);
                // Assigns the same id the row was just found by, so the key does not change.
                oDestination.DestinationId = _Destination.DestinationId;
                oDestination.DestinationName = _Destination.DestinationName;
                oDestination.IsActive = _Destination.IsActive;
                oDestination.BranchId = _Destination.BranchId;
                oDestination.UpdateUserId = _Destination.UpdateUserId;
                // This table's update stamp is UpdateDateTime; the creation fields UserId and
                // InsertedDateTime are not touched.
                oDestination.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }
        public Destination GetDestination(int DestinationId)
        {
            // Projects four fields only; null when no row matches.
            return _dbContext.tblDestinations.Where(s => s.DestinationId == DestinationId).Select(s => new Destination
            {
                DestinationId = s.DestinationId,
                DestinationName = s.DestinationName,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
            }).FirstOrDefault();
        }
        public DestinationList GetDestinationList(string SearchText, int BranchId)
        {
            DestinationList oDestinationList = new DestinationList();
            // Contains becomes a SQL LIKE match, so an empty SearchText lists every named
            // destination of the branch; ToList runs the query before the method returns.
            oDestinationList.DestinationLists = _dbContext.tblDestinations.Where(s => s.BranchId == BranchId && s.DestinationName.Contains(SearchText)).Select(s => new Destination
            {
                DestinationId = s.DestinationId,
                DestinationName = s.DestinationName,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).OrderBy(s => s.DestinationName).ToList();

            return oDestinationList;
        }
        public bool IsUniqueDestination(string DestinationName, int DestinationId, int BranchId)
        {
            int _count = 0;

            // Id 0 means the name is for a new record, so any same-named row in the branch is a
            // clash. A non-zero id excludes that record itself. Comparison ignores surrounding
            // spaces and case: with " Port" stored as id 4 in branch 2, checking "port" with id 4
            // counts 0 and returns true, but with id 9 it counts 1 and returns false.
            if (DestinationId == 0)
            {
                _count = this._dbContext.tblDestinations.Where(s => s.BranchId == BranchId && s.DestinationName.Trim().ToLower() == DestinationName.Trim().ToLower()).Count();
                if (_count == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                _count = this._dbContext.tblDestinations.Where(s => s.BranchId == BranchId && s.DestinationId != DestinationId && s.DestinationName.Trim().ToLower() == DestinationName.Trim().ToLower()).Count();
                if (_count == 0)
                    return true;
                else
                    return false;
            }
        }
        public DataTable DestinationList_Download(string SearchText, int BranchId)
        {
            DestinationList oDestinationList;
            string JSONString;
            DataTable dt;
            try
            {
                oDestinationList = new DestinationList();
                // Same filter and ordering as the search list, plus the creation and update audit
                // fields for export.
                oDestinationList.DestinationLists = _dbContext.tblDestinations.Where(s => s.BranchId == BranchId && s.DestinationName.Contains(SearchText)).Select(s => new Destination
                {
                    DestinationId = s.DestinationId,
                    DestinationName = s.DestinationName,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    UpdateDateTime = s.UpdateDateTime
                }).OrderBy(s => s.DestinationName).ToList();

                // Serializing to JSON and reading it back as a DataTable lets Json.NET create one
                // column per serialized Destination property.
                JSONString = Newtonsoft.Json.JsonConvert.SerializeObject(oDestinationList.DestinationLists);
                dt = ((DataTable)Newtonsoft.Json.JsonConvert.DeserializeObject(JSONString, (typeof(DataTable))));
            }
            catch (Exception ex)
            {
                // The error goes only to the console and null is returned, so callers must check
                // the result before using the table.
                Console.WriteLine(ex.Message);
                dt = null;
            }
            return dt;
        }
        /// <summary>
        /// This overload returns only active destinations, with just id and name, sorted by name.
        /// </summary>
        public IEnumerable<Destination> GetDestinationList(int BranchId)
        {
            return _dbContext.tblDestinations.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new Destination
            {
                DestinationId = s.DestinationId,
                DestinationName = s.DestinationName
            }).OrderBy(s => s.DestinationName).ToList();
        }
        public bool DeleteDestination(int DestinationId)
        {
            try
            {
                // For an unknown id Find gives null and Remove throws; that and a failed save both
                // return false.
                tblDestination oDestination = _dbContext.tblDestinations.Find(DestinationId);
                _dbContext.tblDestinations.Remove(oDestination);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #region IDisposable Support
        /// <summary>
        /// Ensures the context is disposed only once; repeated Dispose calls do nothing further.
        /// </summary>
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
            this.disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
