/*
 * Maintains a branch's employee types through one Entity Framework context that each instance
 * creates and holds until Dispose. Add, update and delete return false on any exception. The list,
 * search, uniqueness and download reads are limited to one branch, while GetEmployeeType looks a
 * type up by id alone. The download turns the search result into a DataTable by serializing it to
 * JSON and reading it back.
 */
using DALRETRO.Core;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;

namespace DALRETRO.DAL
{
    public class EmployeeTypeDL : IEmployeeType
    {
        /// <summary>
        /// Shared by every method, so SaveChanges writes everything this context tracks.
        /// </summary>
        private DALRETROEntities _dbContext;
        private bool disposed = false;
        public EmployeeTypeDL()
        {
            _dbContext = new DALRETROEntities();
        }

        /// <summary>
        /// Inserts one row stamped with the time converted to "Central European Standard Time".
        /// Duplicate names are not checked here, so callers run IsUniqueEmployeeType first.
        /// </summary>
        public bool AddEmployeeType(EmployeeType _EmployeeType)
        {
            try
            {
                tblEmployeeType tblEmployeetype = new tblEmployeeType();
                tblEmployeetype.EmployeeTypeName = _EmployeeType.EmployeeTypeName;
                tblEmployeetype.IsActive = _EmployeeType.IsActive;
                tblEmployeetype.BranchId = _EmployeeType.BranchId;
                tblEmployeetype.UserId = _EmployeeType.UserId;
                tblEmployeetype.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");

                _dbContext.tblEmployeeTypes.Add(tblEmployeetype);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool UpdateEmployeeType(EmployeeType _EmployeeType)
        {
            try
            {
                // Find returns null for an unknown id. The next line then throws and the method
                // returns false.
                tblEmployeeType tblEmployeetype = _dbContext.tblEmployeeTypes.Find(_EmployeeType.EmployeeTypeId);
                tblEmployeetype.EmployeeTypeName = _EmployeeType.EmployeeTypeName;
                tblEmployeetype.IsActive = _EmployeeType.IsActive;
                tblEmployeetype.BranchId = _EmployeeType.BranchId;
                tblEmployeetype.UpdateUserId = _EmployeeType.UpdateUserId;
                // The update time goes to LastUpdateDateTime, whereas the employee table uses
                // UpdateDateTime.
                tblEmployeetype.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Returns null when no type has this id. The lookup is not limited by branch.
        /// </summary>
        public EmployeeType GetEmployeeType(int EmployeeTypeId)
        {
            return _dbContext.tblEmployeeTypes.Where(s => s.EmployeeTypeId == EmployeeTypeId).Select(s => new EmployeeType()
            {
                EmployeeTypeId = s.EmployeeTypeId,
                EmployeeTypeName = s.EmployeeTypeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
            }).FirstOrDefault();
        }

        public EmployeeTypeList GetEmployeeTypeList(string SearchText, int BranchId)
        {
            EmployeeTypeList list = new EmployeeTypeList();
            list.EmployeeTypeLists = _dbContext.tblEmployeeTypes.Where(s => s.BranchId == BranchId && s.EmployeeTypeName.Contains(SearchText)).Select(s => new EmployeeType()
            {
                EmployeeTypeId = s.EmployeeTypeId,
                EmployeeTypeName = s.EmployeeTypeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
            }).OrderBy(s => s.EmployeeTypeName).ToList();
            return list;
        }

        /// <summary>
        /// Names are unique per branch, ignoring case and surrounding spaces. Id 0 means a new
        /// type. For an existing type, say id 4, its own row is excluded, so saving an unchanged
        /// name still returns true.
        /// </summary>
        public bool IsUniqueEmployeeType(string EmployeeType, int EmployeeTypeId, int BranchId)
        {
            var count = 0;
            if (EmployeeTypeId == 0)
            {
                count = _dbContext.tblEmployeeTypes.Where(s => s.BranchId == BranchId && s.EmployeeTypeName.Trim().ToLower() == EmployeeType.Trim().ToLower()).Count();
                if (count == 0)
                    return true;
            }
            else
            {
                count = _dbContext.tblEmployeeTypes.Where(s => s.BranchId == BranchId && s.EmployeeTypeId != EmployeeTypeId && s.EmployeeTypeName.Trim().ToLower() == EmployeeType.Trim().ToLower()).Count();
                if (count == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Has no try block, so query and conversion errors reach the caller, whereas
        /// EmployeeList_Download returns null. The JSON round trip turns each EmployeeType
        /// property, including the audit fields, into a DataTable column.
        /// </summary>
        public DataTable EmployeeTypeList_Download(string SearchText, int BranchId)
        {
            EmployeeTypeList list = new EmployeeTypeList();

            list.EmployeeTypeLists = _dbContext.tblEmployeeTypes.Where(s => s.BranchId == BranchId && s.EmployeeTypeName.Contains(SearchText)).Select(s => new EmployeeType()
            {
                EmployeeTypeId = s.EmployeeTypeId,
                EmployeeTypeName = s.EmployeeTypeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                LastUpdateDateTime = s.LastUpdateDateTime,
            }).OrderBy(s => s.EmployeeTypeName).ToList();

            string json = JsonConvert.SerializeObject(list.EmployeeTypeLists);

            //Convert Json to Datatable
            return JsonConvert.DeserializeObject<System.Data.DataTable>(json);
        }

        /// <summary>
        /// Only active types are offered, sorted by name, with just the id and name filled in.
        /// </summary>
        public IEnumerable<EmployeeType> FillEmployeeTypeList(int BranchId)
        {
            var EmployeeTypeList = _dbContext.tblEmployeeTypes.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new EmployeeType()
            {
                EmployeeTypeId = s.EmployeeTypeId,
                EmployeeTypeName = s.EmployeeTypeName,
            }).OrderBy(s => s.EmployeeTypeName).ToList();
            return EmployeeTypeList;
        }

        /// <summary>
        /// Any failure, such as an unknown id making Remove throw or the database rejecting the
        /// delete, returns false.
        /// </summary>
        public bool DeleteEmployeeType(int EmployeeTypeId)
        {
            try
            {
                var EmployeeType = _dbContext.tblEmployeeTypes.Find(EmployeeTypeId);
                _dbContext.tblEmployeeTypes.Remove(EmployeeType);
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
        /// Disposes the context only on an explicit Dispose call and only the first time.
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
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
