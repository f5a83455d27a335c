namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    /// <summary>
    /// Declares a disposable contract for branch-scoped employee types. Writes return bool, lists
    /// are searched by text and branch, and export returns a DataTable.
    /// </summary>
    public interface IEmployeeType : IDisposable
    {
        #region EmployeeType
        bool AddEmployeeType(EmployeeType _EmployeeType);
        bool UpdateEmployeeType(EmployeeType _EmployeeType);
        EmployeeType GetEmployeeType(int EmployeeTypeId);
        EmployeeTypeList GetEmployeeTypeList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, type id, branch id; swapping the two ints compiles silently.
        /// </summary>
        bool IsUniqueEmployeeType(string EmployeeType, int EmployeeTypeId, int BranchId);
        bool DeleteEmployeeType(int EmployeeTypeId);
        DataTable EmployeeTypeList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Yields plain EmployeeType items for one branch, with no search text.
        /// </summary>
        IEnumerable<EmployeeType> FillEmployeeTypeList(int BranchId);
        #endregion
    }
}
