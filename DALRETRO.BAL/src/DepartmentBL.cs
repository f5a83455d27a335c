/*
 * Forwards department operations to a DepartmentDL owned by each DepartmentBL instance and returns
 * every IDepartment result unchanged, with no validation or exception handling in between.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class DepartmentBL
    {
        private IDepartment _Department;

        public DepartmentBL()
        {
            this._Department = new DepartmentDL();
        }

        public bool AddDepartment(Department _Departments)
        {
            return _Department.AddDepartment(_Departments);
        }

        public bool UpdateDepartment(Department _Departments)
        {
            return _Department.UpdateDepartment(_Departments);
        }

        public Department GetDepartment(int DepartmentId)
        {
            return _Department.GetDepartment(DepartmentId);
        }

        /// <summary>
        /// Returns the DepartmentList wrapper built from search text and a branch id.
        /// FillDepartmentList returns a plain IEnumerable&lt;Department&gt; for a branch, with no
        /// search text.
        /// </summary>
        public DepartmentList GetDepartmentList(string SearchText, int BranchId)
        {
            return _Department.GetDepartmentList(SearchText, BranchId);
        }

        /// <summary>
        /// The parameter named Department hides the type name inside this method only. It is the
        /// department name string, passed along with the id and the branch id.
        /// </summary>
        public bool IsUniqueDepartment(string Department, int DepartmentId, int BranchId)
        {
           return _Department.IsUniqueDepartment(Department, DepartmentId, BranchId);
        }

        public bool DeleteDepartment(int DepartmentId)
        {
            return _Department.DeleteDepartment(DepartmentId);
        }

        public System.Data.DataTable DepartmentList_Download(string SearchText, int BranchId)
        {
            return _Department.DepartmentList_Download(SearchText, BranchId);
        }

        public IEnumerable<Department> FillDepartmentList(int BranchId)
        {
            return _Department.FillDepartmentList(BranchId);
        }
    }
}
