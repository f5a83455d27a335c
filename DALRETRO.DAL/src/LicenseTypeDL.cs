/*
 * Keeps licence type rows per branch, each with a name, a free-text remark and an active flag. One
 * Entity Framework context is created with each instance and shared by every call until Dispose
 * releases it. Adds and updates stamp audit user and time fields, and every write reports failure
 * as false rather than an exception. Reads return plain LicenseType objects: a single row, a
 * searchable list sorted by name, a DataTable export with audit columns, and a short id-and-name
 * list of active types. Name uniqueness inside a branch is checked only by IsUniqueLicenseType,
 * before a save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;

namespace DALRETRO.DAL
{
    public class LicenseTypeDL : ILicenseType, IDisposable
    {
        /// <summary>
        /// All methods on one instance go through this context, so rows fetched by Find stay
        /// tracked until SaveChanges or disposal.
        /// </summary>
        private DALRETROEntities _dbContext;
        private bool disposed = false;
        public LicenseTypeDL()
        {
            _dbContext = new DALRETROEntities();
        }
        public bool AddLicenseType(LicenseType _LicenseType)
        {
            try
            {
                // The remark is copied unchanged, and a null remark is stored as null. The update
                // fields are left unset on insert.
                var licenseType = new tblLicenseType
                {
                    LicenseTypeName = _LicenseType.LicenseTypeName,
                    Remark = _LicenseType.Remark,
                    IsActive = _LicenseType.IsActive,
                    BranchId = _LicenseType.BranchId,
                    UserId = _LicenseType.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };

                _dbContext.tblLicenseTypes.Add(licenseType);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateLicenseType(LicenseType _LicenseType)
        {
            try
            {
                // An unknown id gives null and the first assignment throws, which returns false.
                // The creator's UserId and InsertedDateTime are kept, and only the update audit
                // pair is refreshed.
                var licenseType = _dbContext.tblLicenseTypes.Find(_LicenseType.LicenseTypeId);
                licenseType.LicenseTypeName = _LicenseType.LicenseTypeName;
                licenseType.Remark = _LicenseType.Remark;
                licenseType.IsActive = _LicenseType.IsActive;
                licenseType.BranchId = _LicenseType.BranchId;
                licenseType.UpdateUserId = _LicenseType.UpdateUserId;
                licenseType.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");

                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                // Any exception, whether from the zone lookup, the missing row or the database,
                // ends here with no detail kept.
                return false;
            }
        }
        public LicenseType GetLicenseType(int LicenseTypeId)
        {
            return _dbContext.tblLicenseTypes.Where(s => s.LicenseTypeId == LicenseTypeId).Select(s => new LicenseType
            {
                LicenseTypeId = s.LicenseTypeId,
                LicenseTypeName = s.LicenseTypeName,
                Remark = s.Remark,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).FirstOrDefault();
        }
        public LicenseTypeList GetLicenseTypeList(string SearchText, int BranchId)
        {
            var result = new LicenseTypeList();

            // Only rows of the given branch are returned. An empty search text puts no limit on
            // the name, so the whole branch is listed, sorted by name.
            result.LicenseTypeLists = _dbContext.tblLicenseTypes.Where(s => s.BranchId == BranchId && s.LicenseTypeName.Contains(SearchText)).Select(s => new LicenseType
            {
                LicenseTypeId = s.LicenseTypeId,
                LicenseTypeName = s.LicenseTypeName,
                Remark = s.Remark,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).OrderBy(s => s.LicenseTypeName).ToList();

            return result;
        }
        public bool IsUniqueLicenseType(string LicenseType, int LicenseTypeId, int BranchId)
        {
            int Count = 0;

            // Names are compared after trimming and lower-casing both sides. For example, "  Class
            // B" against a stored "class b" counts as a match. With id 0 any match makes the name
            // taken, while for an existing id the row with that id is ignored, so saving a record
            // under its own name passes.
            if (LicenseTypeId == 0)
            {
                Count = _dbContext.tblLicenseTypes.Where(s => s.BranchId == BranchId && s.LicenseTypeName.Trim().ToLower() == LicenseType.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            else
            {
                Count = _dbContext.tblLicenseTypes.Where(s => s.BranchId == BranchId && s.LicenseTypeId != LicenseTypeId && s.LicenseTypeName.Trim().ToLower() == LicenseType.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            return false;
        }
        public DataTable LicenseTypeList_Download(string SearchText, int BranchId)
        {
            var result = new LicenseTypeList();

            result.LicenseTypeLists = _dbContext.tblLicenseTypes.Where(s => s.BranchId == BranchId && s.LicenseTypeName.Contains(SearchText)).Select(s => new LicenseType
            {
                LicenseTypeId = s.LicenseTypeId,
                LicenseTypeName = s.LicenseTypeName,
                Remark = s.Remark,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                LastUpdateDateTime = s.LastUpdateDateTime
            }).OrderBy(s => s.LicenseTypeName).ToList();
            // The JSON round trip builds a DataTable whose columns follow the LicenseType property
            // names, including the audit fields filled above.
            string json = JsonConvert.SerializeObject(result.LicenseTypeLists);
            return JsonConvert.DeserializeObject<DataTable>(json);
        }
        public IEnumerable<LicenseType> FillLicenseType(int BranchId)
        {
           // Meant for selection lists: only active rows of the branch, with just the id and name
           // filled. No sort is applied, so the order is whatever the query returns.
           return _dbContext.tblLicenseTypes.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new LicenseType
            {
                LicenseTypeId = s.LicenseTypeId,
                LicenseTypeName = s.LicenseTypeName
            }).ToList();
        }
        public bool DeleteLicenseType(int LicenseTypeId)
        {
            try
            {
                // A missing id leaves licenseType null, so Remove throws and the caller gets
                // false.
                var licenseType = _dbContext.tblLicenseTypes.Find(LicenseTypeId);
                _dbContext.tblLicenseTypes.Remove(licenseType);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls are harmless because the flag stops the context from being
            // disposed twice.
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
    }
}
