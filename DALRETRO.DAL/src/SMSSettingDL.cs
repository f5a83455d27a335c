/*
 * Stores, edits, reads and deletes SMS server settings tied to a branch, through one Entity
 * Framework context that is created with the object and released by Dispose. Insert and update
 * copy fields from the SMSSetting model onto a tblSMSSetting row, stamp the time in Central
 * European time and report the outcome as a bool instead of throwing. The read methods project
 * rows back into SMSSetting objects, filtered by branch and a URL fragment. The download method
 * sends that same list through JSON to get a DataTable.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace DALRETRO.DAL
{
    public class SMSSettingDL : ISMSSetting, IDisposable
    {
        #region Private Members
        /// <summary>
        /// One context serves the object's whole life, so every method shares its change tracker;
        /// UpdateSMSSetting relies on Find returning a tracked entity whose edited properties
        /// SaveChanges then writes.
        /// </summary>
        private DALRETROEntities _dbContext;
        #endregion

        /// <summary>
        /// Lets Dispose release the context only once, however often it is called.
        /// </summary>
        private bool disposed = false;

        #region Constructor
        public SMSSettingDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #endregion

        #region Insert
        /// <summary>
        /// Any exception, from the time zone lookup through SaveChanges, is caught and returned as
        /// false, so the caller learns only success or failure.
        /// </summary>
        public bool AddSMSSetting(SMSSetting _SMSSetting)
        {
            try
            {
                // SMSSettingId is not set, so the key comes from the database on save.
                // InsertedDateTime converts the server's local DateTime.Now into Central European
                // time, so the stored value does not depend on the host's zone; a zone id the host
                // lacks throws and ends in false.
                tblSMSSetting _TblSMSSetting = new tblSMSSetting
                {
                    SMSServerURL = _SMSSetting.SMSServerURL,
                    SMSKey = _SMSSetting.SMSKey,
                    IsActive = _SMSSetting.IsActive,
                    IsDefault = _SMSSetting.IsDefault,
                    UserId = _SMSSetting.UserId,
                    BranchId = _SMSSetting.BranchId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                };

                _dbContext.tblSMSSettings.Add(_TblSMSSetting);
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
        public bool UpdateSMSSetting(SMSSetting _SMSSetting)
        {
            try
            {
                // Find returns null for an unknown id; the first assignment below then throws a
                // NullReferenceException and the method returns false without saving.
                var _DbSMSSetting = _dbContext.tblSMSSettings.Find(_SMSSetting.SMSSettingId);
                _DbSMSSetting.SMSSettingId = _SMSSetting.SMSSettingId;
                _DbSMSSetting.SMSServerURL = _SMSSetting.SMSServerURL;
                _DbSMSSetting.SMSKey = _SMSSetting.SMSKey;
                _DbSMSSetting.IsActive = _SMSSetting.IsActive;
                _DbSMSSetting.IsDefault = _SMSSetting.IsDefault;
                _DbSMSSetting.BranchId = _SMSSetting.BranchId;
                // UserId and InsertedDateTime are left as they are, so the row keeps its creator
                // and insert time while the update fields record the editor.
                _DbSMSSetting.UpdateUserId = _SMSSetting.UpdateUserId;
                _DbSMSSetting.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");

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
        public SMSSetting GetSMSSetting(int SMSSettingId)
        {
            // The projection runs in the query, so UserId and the time stamps are not read and
            // stay at their defaults; FirstOrDefault yields null when no row has this id.
            return (_dbContext.tblSMSSettings.Where(s => s.SMSSettingId == SMSSettingId).Select(s => new SMSSetting
            {
                SMSSettingId = s.SMSSettingId,
                SMSServerURL = s.SMSServerURL,
                SMSKey = s.SMSKey,
                IsActive = s.IsActive,
                IsDefault = s.IsDefault,
                BranchId = s.BranchId,

            })).FirstOrDefault();
        }
        #endregion

        #region GetList
        public SMSSettingList GetSMSSettingList(string SearchText, int BranchId)
        {
            SMSSettingList _SMSSettingList = new SMSSettingList();
            // The branch must match exactly and SearchText must occur in the URL; the filter and
            // the sort by URL run in the database before ToList loads the rows.
            _SMSSettingList.SMSSettingLists = (_dbContext.tblSMSSettings.Where(s => s.BranchId == BranchId && s.SMSServerURL.Contains(SearchText)).Select(s => new SMSSetting
            {
                SMSSettingId = s.SMSSettingId,
                SMSServerURL = s.SMSServerURL,
                SMSKey = s.SMSKey,
                IsActive = s.IsActive,
                IsDefault = s.IsDefault,
                BranchId = s.BranchId,

            }).OrderBy(s => s.SMSServerURL)).ToList();
            return _SMSSettingList;
        }
        #endregion

        #region Serialize Collection Using JSON
        /// <summary>
        /// Uses the same filter and order as GetSMSSettingList, but also carries the creator,
        /// editor and time stamp fields for export.
        /// </summary>
        public DataTable SMSSettingList_Download(string SearchText, int BranchId)
        {
            SMSSettingList _SMSSettingList = new SMSSettingList();
            _SMSSettingList.SMSSettingLists = (_dbContext.tblSMSSettings.Where(s => s.BranchId == BranchId && s.SMSServerURL.Contains(SearchText)).Select(s => new SMSSetting
            {
                SMSSettingId = s.SMSSettingId,
                SMSServerURL = s.SMSServerURL,
                SMSKey = s.SMSKey,
                IsActive = s.IsActive,
                IsDefault = s.IsDefault,
                BranchId = s.BranchId,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                UpdateDateTime = s.UpdateDateTime,
            }).OrderBy(s => s.SMSServerURL)).ToList();
            // Round-tripping through JSON yields a DataTable with one column per JSON property of
            // SMSSetting and one row per setting, in URL order.
            string _List = JsonConvert.SerializeObject(_SMSSettingList.SMSSettingLists);
            DataTable _DataTable = JsonConvert.DeserializeObject<DataTable>(_List);
            return _DataTable;
        }
        #endregion

        #region Delete
        public bool DeleteSMSSetting(int SMSSettingId)
        {
            try
            {
                // A missing id passes null to Remove; any exception from Remove or SaveChanges is
                // caught and reported as false.
                var _DbSMSSetting = _dbContext.tblSMSSettings.Find(SMSSettingId);
                _dbContext.tblSMSSettings.Remove(_DbSMSSetting);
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
        /// The context is released only on the Dispose(true) path; disposed is set on either path,
        /// so later calls do nothing.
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
            // Cleanup has already run here, so the runtime is told not to queue this object for
            // finalization.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
