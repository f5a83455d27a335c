/*
 * Declares a disposable contract for branch-scoped department records. Writes take a Department
 * and return a bool, searches combine text with a branch id, and export returns a System.Data
 * DataTable.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IDepartment : IDisposable
    {
        #region Department

        bool AddDepartment(Department _Department);
        bool UpdateDepartment(Department _Department);
        Department GetDepartment(int DepartmentId);
        DepartmentList GetDepartmentList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, department id, branch id; the two ints can be swapped without a
        /// compile error.
        /// </summary>
        bool IsUniqueDepartment(string Department,int DepartmentId,int BranchId);
        bool DeleteDepartment(int DepartmentId);
        DataTable DepartmentList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Takes only a branch id, with no search text, and returns plain Department items.
        /// </summary>
        IEnumerable<Department> FillDepartmentList(int BranchId);
        #endregion
    }
}
