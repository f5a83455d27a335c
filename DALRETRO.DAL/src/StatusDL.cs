/*
 * Creates, reads, searches and deletes status records for a branch through one database context
 * that each instance creates and owns until it is disposed. Write methods copy fields between the
 * core Status object and a tblStatu row, stamp the time and report success as a bool. Read methods
 * build new Status objects from rows of one branch, filtered by search text and sorted by name
 * then code. The download variant turns the same list into a DataTable. The uniqueness checks are
 * separate calls, so AddStatus and UpdateStatus do not test for duplicates themselves.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using Newtonsoft.Json;

namespace DALRETRO.DAL
{
    /// <summary>
    /// Must be disposed after use, because it holds an open database context.
    /// </summary>
    public class StatusDL : IStatus, IDisposable
    {
        /// <summary>
        /// Every method uses this same context. A row loaded with Find is tracked by it, so
        /// changing its properties and calling SaveChanges is enough to update it.
        /// </summary>
        private DALRETROEntities _dbContext;
        /// <summary>
        /// Set by Dispose(bool) so that the context is disposed at most once.
        /// </summary>
        private bool disposed = false;

        public StatusDL()
        {
            _dbContext = new DALRETROEntities();
        }

        // Function to Add a new Status
        public bool AddStatus(Status _Status)
        {
            // Any exception is caught and reported as false, including a database error or an
            // unknown time zone id.
            try
            {
                //Inserting a new Status into database
                tblStatu tblStatu = new tblStatu();
                tblStatu.StatusCode = _Status.StatusCode;
                tblStatu.StatusName = _Status.StatusName;
                tblStatu.IsActive = _Status.IsActive;
                tblStatu.UserId = _Status.UserId;
                tblStatu.BranchId = _Status.BranchId;
                // Takes the local clock and converts it to Central European time before storing it.
                tblStatu.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // Add only stages the row in the context; SaveChanges sends the insert.
                _dbContext.tblStatus.Add(tblStatu);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Function to Update a Status
        public bool UpdateStatus(Status _Status)
        {
            try
            {
                // Find looks the row up by primary key. When no row has that id it returns null,
                // the next assignment throws, and the catch returns false.
                tblStatu _tblStatu = _dbContext.tblStatus.Find(_Status.StatusId);
                // UserId and InsertedDateTime are not touched, so the row keeps its creator and
                // creation time.
                _tblStatu.StatusCode = _Status.StatusCode;
                _tblStatu.StatusName = _Status.StatusName;
                _tblStatu.IsActive = _Status.IsActive;
                _tblStatu.BranchId = _Status.BranchId;
                _tblStatu.UpdateUserId = _Status.UpdateUserId;
                _tblStatu.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // SaveChanges writes only the properties the context has seen change on the
                // tracked row.
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Function to Get a Particular Status
        public Status GetStatus(int StatusId)
        {
            // FirstOrDefault gives null when no row has the id. StatusId and the audit fields are
            // not copied, so they keep their default values in the result.
            var result = _dbContext.tblStatus.Where(s => s.StatusId == StatusId).Select(s =>
                         new DALRETRO.Core.Entity.Status
                         {
                             StatusCode = s.StatusCode,
                             StatusName = s.StatusName,
                             IsActive = s.IsActive,
                             BranchId = s.BranchId,
                         }).FirstOrDefault();
            return result;
        }

        // Function to Get Status List
        public StatusList GetStatusList(string SearchText, int BranchId)
        {
            StatusList _StatusList = new StatusList();
            // The search is a substring match on name or code within the branch. For example, the
            // text "pen" keeps a row named "Open". Sorting runs in the query before ToList.
            _StatusList.StatusLists = _dbContext.tblStatus.Where(s => s.BranchId == BranchId && (s.StatusName.Contains(SearchText) || s.StatusCode.Contains(SearchText))).Select(s =>

                new DALRETRO.Core.Entity.Status
                {
                    StatusId = s.StatusId,
                    StatusCode = s.StatusCode,
                    StatusName = s.StatusName,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                }).
            OrderBy(s => s.StatusName).ThenBy(s => s.StatusCode).ToList();
            // The list is already built here and is empty, not null, when nothing matches.
            return _StatusList;
        }

        // Function to check unique Status Name
        public bool IsUniqueStatusName(string StatusName, int StatusId, int BranchId)
        {
            // An id of 0 marks a record that is not yet saved. Any other id leaves that record out
            // of the count, so an unchanged name on update is not counted as its own duplicate.
            int StatusCount = 0;
            // when insert new Status
            if (StatusId == 0)
            {
                // Both sides are trimmed and lowered before comparing, so a stored "  Open " and
                // an input "open" count as the same name and the result is false.
                StatusCount = _dbContext.tblStatus.Where(s => s.BranchId == BranchId && s.StatusName.Trim().ToLower() == StatusName.Trim().ToLower()).Count();
                if (StatusCount == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                //checking duplication while update Status
                StatusCount = _dbContext.tblStatus.Where(s => s.BranchId == BranchId && s.StatusId != StatusId && s.StatusName.Trim().ToLower() == StatusName.Trim().ToLower()).Count();
                if (StatusCount == 0)
                    return true;
                else
                    return false;
            }
        }

        // Function to check unique Status Code
        public bool IsUniqueStatusCode(string StatusCode, int StatusId, int BranchId)
        {
            // Returns true when no other row in the same branch already holds the code.
            int StatusCount = 0;
            // when insert new Status
            if (StatusId == 0)
            {
                StatusCount = _dbContext.tblStatus.Where(s => s.BranchId == BranchId && s.StatusCode == StatusCode.Trim().ToLower()).Count();
                if (StatusCount == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                //checking duplication while update Status
                StatusCount = _dbContext.tblStatus.Where(s => s.BranchId == BranchId && s.StatusId != StatusId && s.StatusCode.Trim().ToLower() == StatusCode.Trim().ToLower()).Count();
                if (StatusCount == 0)
                    return true;
                else
                    return false;
            }
        }

        // Function to get Status List to Download
        public DataTable StatusList_Download(string SearchText, int BranchId)
        {
            StatusList _StatusList = new StatusList();
            // Uses the same filter and order as GetStatusList, but also carries the creator and
            // audit fields for export.
            _StatusList.StatusLists = _dbContext.tblStatus.Where(s => s.BranchId == BranchId && (s.StatusName.Contains(SearchText) || s.StatusCode.Contains(SearchText))).Select(s =>
                new DALRETRO.Core.Entity.Status
                {
                    StatusId = s.StatusId,
                    StatusCode = s.StatusCode,
                    StatusName = s.StatusName,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    UpdateDateTime = s.UpdateDateTime

                }).
            OrderBy(s => s.StatusName).ThenBy(s => s.StatusCode).ToList();
            // Writing the list to JSON and reading it back as a DataTable gives one column per
            // Status property and one row per status, in sorted order.
            string SerializedList = JsonConvert.SerializeObject(_StatusList.StatusLists);
            DataTable dtStatus = JsonConvert.DeserializeObject<DataTable>(SerializedList);
            return dtStatus;
        }

        // Function to Delete a Status
        public bool DeleteStatus(int StatusId)
        {
            try
            {
                // If no row has the id, Remove is given null and throws. A delete that the
                // database refuses also ends as false.
                tblStatu _tblStatu = _dbContext.tblStatus.Find(StatusId);
                _dbContext.tblStatus.Remove(_tblStatu);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The context is released only on the Dispose() path, and the flag makes later calls do
        /// nothing.
        /// </summary>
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
            // Tells the garbage collector not to run a finalizer for this object, since its
            // resources are already released.
            GC.SuppressFinalize(this);
        }
    }
}
