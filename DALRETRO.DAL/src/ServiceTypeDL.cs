/*
 * Manages service types per branch: adding, editing, checking that a name is unique, listing,
 * exporting, filling a lookup and deleting them. One Entity Framework context is created with the
 * object and shared by every call until Dispose releases it. Writes map the ServiceType model onto
 * a tblServiceType row, stamp Central European time and turn any exception into a false result.
 * Reads project rows into ServiceType objects scoped to one branch. IsUniqueServiceType is the
 * check that insert and update do not make themselves, so a caller that wants distinct names per
 * branch calls it before saving.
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
    public class ServiceTypeDL : IServiceType, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Shared by all methods for the object's lifetime; UpdateServiceType edits the entity that
        /// Find hands back, and SaveChanges on this same context writes those edits.
        /// </summary>
        private DALRETROEntities _dbContext;
        #endregion

        /// <summary>
        /// Set by Dispose so the context is released once.
        /// </summary>
        private bool disposed = false;

        #region Constructor
        public ServiceTypeDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #endregion

        #region Insert
        /// <summary>
        /// ServiceTypeId is not copied, so the database assigns the key; there is no duplicate name
        /// check here, and any failure, including an unknown time zone id on the host, returns
        /// false.
        /// </summary>
        public bool AddServiceType(ServiceType _ServiceType)
        {
            try
            {
                tblServiceType _TblServiceType = new tblServiceType
                {
                    ServiceTypeName = _ServiceType.ServiceTypeName,
                    IsActive = _ServiceType.IsActive,
                    BranchId = _ServiceType.BranchId,
                    UserId = _ServiceType.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                };

                _dbContext.tblServiceTypes.Add(_TblServiceType);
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
        public bool UpdateServiceType(ServiceType _ServiceType)
        {
            try
            {
                // An unknown id makes Find return null, so the next line throws and the catch
                // returns false; UserId and InsertedDateTime stay untouched.
                var _DbServiceType = _dbContext.tblServiceTypes.Find(_ServiceType.ServiceTypeId);
                _DbServiceType.ServiceTypeName = _ServiceType.ServiceTypeName;
                _DbServiceType.IsActive = _ServiceType.IsActive;
                _DbServiceType.BranchId = _ServiceType.BranchId;
                _DbServiceType.UpdateUserId = _ServiceType.UpdateUserId;
                _DbServiceType.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");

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
        public ServiceType GetServiceType(int ServiceTypeId)
        {
            // Reads only the four projected columns, leaving the audit fields at their defaults,
            // and returns null when the id is not found.
            return (_dbContext.tblServiceTypes.Where(s => s.ServiceTypeId == ServiceTypeId).Select(s => new ServiceType
            {
                ServiceTypeId = s.ServiceTypeId,
                ServiceTypeName = s.ServiceTypeName,
                BranchId = s.BranchId,
                IsActive = s.IsActive,

            })).FirstOrDefault();
        }
        #endregion

        #region GetList
        public ServiceTypeList GetServiceTypeList(string SearchText, int BranchId)
        {
            ServiceTypeList _ServiceTypeList = new ServiceTypeList();
            // Keeps rows of the given branch whose name contains SearchText, sorted by name in the
            // database; inactive types are included.
            _ServiceTypeList.ServiceTypeLists = (_dbContext.tblServiceTypes.Where(s => s.BranchId == BranchId && s.ServiceTypeName.Contains(SearchText)).Select(s => new ServiceType
            {
                ServiceTypeId = s.ServiceTypeId,
                ServiceTypeName = s.ServiceTypeName,
                BranchId = s.BranchId,
                IsActive = s.IsActive,

            }).OrderBy(s => s.ServiceTypeName)).ToList();
            return _ServiceTypeList;
        }
        #endregion

        #region Check IsUnique 
        /// <summary>
        /// ServiceTypeId 0 means a new record, so every row of the branch counts; otherwise the
        /// record's own row is excluded so that saving it under its unchanged name passes. Names
        /// are compared after trimming and lowercasing both sides. For example, an existing "
        /// Repair" in branch 3 against input "repair " gives a count of 1 and returns false; for
        /// the same row's own id 7 it gives 0 and returns true.
        /// </summary>
        public bool IsUniqueServiceType(string ServiceType, int ServiceTypeId, int BranchId)
        {
            int cnt = 0;
            if (ServiceTypeId == 0)
            {
                cnt = _dbContext.tblServiceTypes.Where(s => s.BranchId == BranchId && s.ServiceTypeName.Trim().ToLower() == ServiceType.Trim().ToLower()).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            else
            {
                cnt = _dbContext.tblServiceTypes.Where(s => s.BranchId == BranchId && s.ServiceTypeId != ServiceTypeId && s.ServiceTypeName.Trim().ToLower() == ServiceType.Trim().ToLower()).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Serialize Collection Using JSON
        /// <summary>
        /// Same filter and order as GetServiceTypeList, but with the creator, editor and time
        /// stamps included for export.
        /// </summary>
        public DataTable ServiceTypeList_Download(string SearchText, int BranchId)
        {
            ServiceTypeList _ServiceTypeList = new ServiceTypeList();
            _ServiceTypeList.ServiceTypeLists = (_dbContext.tblServiceTypes.Where(s => s.BranchId == BranchId && s.ServiceTypeName.Contains(SearchText)).Select(s => new ServiceType
            {
                ServiceTypeId = s.ServiceTypeId,
                ServiceTypeName = s.ServiceTypeName,
                BranchId = s.BranchId,
                IsActive = s.IsActive,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                UpdateDateTime = s.UpdateDateTime,
            }).OrderBy(s => s.ServiceTypeName)).ToList();
            // The JSON round trip turns the list into a DataTable whose columns follow the JSON
            // property names of ServiceType, one row per type.
            string _List = JsonConvert.SerializeObject(_ServiceTypeList.ServiceTypeLists);
            DataTable _DataTable = JsonConvert.DeserializeObject<DataTable>(_List);
            return _DataTable;
        }
        #endregion

        #region Fill ServiceType Lookup
        /// <summary>
        /// Feeds a lookup: only active types of the branch, with only id and name filled in, sorted
        /// by name.
        /// </summary>
        public IEnumerable<ServiceType> FillServiceTypeList(int BranchId)
        {
            return (_dbContext.tblServiceTypes.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new ServiceType
            {
                ServiceTypeId = s.ServiceTypeId,
                ServiceTypeName = s.ServiceTypeName,

            }).OrderBy(s => s.ServiceTypeName)).ToList();
        }
        #endregion

        #region Delete
        public bool DeleteServiceType(int ServiceTypeId)
        {
            try
            {
                // A missing id hands null to Remove; whatever Remove or SaveChanges throws is
                // swallowed and reported as false.
                var _DbServiceType = _dbContext.tblServiceTypes.Find(ServiceTypeId);
                _dbContext.tblServiceTypes.Remove(_DbServiceType);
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
        /// Releases the context only when disposing is true; disposed is set on either path, so a
        /// repeated call does nothing.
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
            // Cleanup already ran, so the runtime is told not to queue this object for
            // finalization.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
