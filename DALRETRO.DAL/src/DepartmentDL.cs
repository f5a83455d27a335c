/*
 * Reads and writes department rows for a branch through an Entity Framework context that each
 * instance creates in its constructor and keeps until Dispose. Write methods copy a Department
 * onto a tblDepartment, stamp the audit time with the current clock converted to Central European
 * time, and save at once. They report the outcome as a bool, turning any exception into false.
 * Read methods project rows into new Department objects, and list queries filter by branch and a
 * name substring, sorted by name. IsUniqueDepartment is a separate check, because the write
 * methods here never test names themselves.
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
    public class DepartmentDL : IDepartment, IDisposable
    {
        /// <summary>
        /// The single context shared by every method, so an entity loaded with Find stays tracked
        /// and the next SaveChanges writes its changed properties.
        /// </summary>
        private DALRETROEntities _dbContext;
        public DepartmentDL()
        {
            _dbContext = new DALRETROEntities();
        }

        /// <summary>
        /// No DepartmentId is set, so the key comes from the table mapping. Any failure in building
        /// or saving the row, such as a rejected insert or an unreachable database, returns false
        /// rather than throwing, so callers learn only that it failed.
        /// </summary>
        public bool AddDepartment(Department _Department)
        {
            try
            {
                tblDepartment oDepartment = new tblDepartment { DepartmentName = _Department.DepartmentName, IsActive = _Department.IsActive, BranchId = _Department.BranchId, UserId = _Department.UserId, InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time") };
                _dbContext.tblDepartments.Add(oDepartment);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateDepartment(Department _Department)
        {
            try
            {
                // Find looks in the context's tracked entities before querying. If no row has this
                // id it returns null, the next assignment throws, and the catch returns false.
                // UserId and InsertedDateTime are left alone, so the creation audit survives an
                // update.
                tblDepartment oDepartment = _dbContext.tblDepartments.Find(_Department.DepartmentId);
                oDepartment.DepartmentName = _Department.DepartmentName;
                oDepartment.IsActive = _Department.IsActive;
                oDepartment.BranchId = _Department.BranchId;
                oDepartment.UpdateUserId = _Department.UpdateUserId;
                oDepartment.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public Department GetDepartment(int DepartmentId)
        {
            // Only four fields are projected, so the audit properties of the result keep their
            // defaults; returns null when the id does not exist.
            return _dbContext.tblDepartments.Where(s => s.DepartmentId == DepartmentId).Select(s => new Department
            {
                DepartmentId = s.DepartmentId,
                DepartmentName = s.DepartmentName,
                BranchId = s.BranchId,
                IsActive = s.IsActive,
            }).FirstOrDefault();
        }
        public DepartmentList GetDepartmentList(string SearchText, int BranchId)
        {
            DepartmentList oDepartmentList = new DepartmentList();
            // LINQ to Entities turns Contains into a SQL LIKE match, so an empty SearchText
            // returns every named department of the branch. ToList runs the query now, while the
            // context is still open.
            oDepartmentList.DepartmentLists = _dbContext.tblDepartments.Where(s => s.BranchId == BranchId && s.DepartmentName.Contains(SearchText)).Select(s => new Department
            {
                DepartmentId = s.DepartmentId,
                DepartmentName = s.DepartmentName,
                BranchId = s.BranchId,
                IsActive = s.IsActive
            }).OrderBy(s => s.DepartmentName).ToList();

            return oDepartmentList;
        }
        public bool IsUniqueDepartment(string Department, int DepartmentId, int BranchId)
        {
            int _count = 0;

            // An id of 0 marks a new record, where any same-named row in the branch is a clash.
            // Otherwise the record's own row is excluded, so saving it under its current name
            // passes. Names are compared after trimming and lower-casing: with "Sales " stored as
            // id 7 in branch 3, checking "sales" with id 7 counts 0 and returns true, while id 0
            // counts 1 and returns false.
            if (DepartmentId == 0)
            {
                _count = this._dbContext.tblDepartments.Where(s => s.BranchId == BranchId && s.DepartmentName.Trim().ToLower() == Department.Trim().ToLower()).Count();
                if (_count == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                _count = this._dbContext.tblDepartments.Where(s => s.BranchId == BranchId && s.DepartmentId != DepartmentId && s.DepartmentName.Trim().ToLower() == Department.Trim().ToLower()).Count();
                if (_count == 0)
                    return true;
                else
                    return false;
            }
        }
        public DataTable DepartmentList_Download(string SearchText,int BranchId)
        {
            DepartmentList oDepartmentList = new DepartmentList();
            // Same filter and order as GetDepartmentList, but the audit fields are included for
            // export.
            oDepartmentList.DepartmentLists = _dbContext.tblDepartments.Where(s => s.BranchId == BranchId && s.DepartmentName.Contains(SearchText)).Select(s => new Department
            {
                DepartmentId = s.DepartmentId,
                DepartmentName = s.DepartmentName,
                BranchId = s.BranchId,
                IsActive = s.IsActive,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                LastUpdateDateTime = s.LastUpdateDateTime
            }).OrderBy(s => s.DepartmentName).ToList();

            // The round trip through JSON lets Json.NET build a DataTable whose columns are named
            // after the serialized Department properties. Exceptions here are not caught and reach
            // the caller.
            string JSONString = Newtonsoft.Json.JsonConvert.SerializeObject(oDepartmentList.DepartmentLists);
            return ((DataTable)Newtonsoft.Json.JsonConvert.DeserializeObject(JSONString, (typeof(System.Data.DataTable))));
        }
        public IEnumerable<Department> FillDepartmentList(int BranchId)
        {
            // Only active departments, with just id and name, ordered by name.
            return _dbContext.tblDepartments.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new Department
            {
                DepartmentId = s.DepartmentId,
                DepartmentName = s.DepartmentName
            }).OrderBy(s => s.DepartmentName).ToList();
        }
        public bool DeleteDepartment(int DepartmentId)
        {
            try
            {
                // A missing id makes Find return null, so Remove throws. That case and a save the
                // database rejects both end in false.
                tblDepartment oDepartment = _dbContext.tblDepartments.Find(DepartmentId);
                _dbContext.tblDepartments.Remove(oDepartment);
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
        /// Makes disposal run once; later calls leave the context alone.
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
