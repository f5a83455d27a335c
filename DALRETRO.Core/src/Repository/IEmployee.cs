/*
 * Declares a disposable contract for employee records. It pairs branch-scoped search and export
 * with a mobile-number uniqueness check, a blood group lookup, a profile update and several pick
 * lists.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;
    public interface IEmployee : IDisposable
    {
        bool AddEmployee(Employee _Employee);
        bool UpdateEmployee(Employee _Employee);
        Employee GetEmployee(int EmployeeId);
        EmployeeList GetEmployeeList(string SearchText, int BranchId);
        /// <summary>
        /// Checks by mobile number and employee id only, with no branch argument.
        /// </summary>
        bool IsUniqueEmployee(string MobileNo, int EmployeeId);
        bool DeleteEmployee(int EmployeeId);
        /// <summary>
        /// Export takes a branch id but no search text, so it cannot apply the filter
        /// GetEmployeeList accepts.
        /// </summary>
        DataTable EmployeeList_Download(int BranchId);

        /// <summary>
        /// Takes no branch id, unlike the three named Fill lists below.
        /// </summary>
        IEnumerable<Employee> FillEmployeeList();

        IList<BloodGroup> BloodGroupList();
        /// <summary>
        /// Shares its int argument and return type with GetEmployee but is a separate call.
        /// </summary>
        Employee EmployeeDetails(int EmployeeId);
        IEnumerable<Employee> FillTechniciansList(int BranchId);
        IEnumerable<Employee> FillServiceChefList(int BranchId);
        IEnumerable<Employee> FillCarManagerList(int BranchId);
        bool UpdateProfile(Employee _Employee);
    }
}
