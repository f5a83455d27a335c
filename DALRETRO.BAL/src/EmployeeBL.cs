/*
 * Exposes employee maintenance, role-specific employee lists and profile updates by forwarding
 * each call to an EmployeeDL built in the constructor. Every method returns the IEmployee result
 * unchanged. Filtering and validation therefore happen only in the data layer, and exceptions pass
 * straight through.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class EmployeeBL
    {
        private IEmployee employee;

        public EmployeeBL()
        {
            this.employee = new EmployeeDL();
        }

        public bool AddEmployee(Employee _Employee)
        {
            return employee.AddEmployee(_Employee);
        }

        public bool UpdateEmployee(Employee _Employee)
        {
            return employee.UpdateEmployee(_Employee);
        }

        public Employee GetEmployee(int EmployeeId)
        {
            return employee.GetEmployee(EmployeeId);
        }

        public EmployeeList GetEmployeeList(string SearchText, int BranchId)
        {
            return employee.GetEmployeeList(SearchText, BranchId);
        }

        /// <summary>
        /// Uniqueness is keyed on the mobile number plus the employee id, with no branch id, unlike
        /// most other uniqueness checks in this layer.
        /// </summary>
        public bool IsUniqueEmployee(string MobileNo, int EmployeeId)
        {
            return employee.IsUniqueEmployee(MobileNo, EmployeeId);
        }

        public bool DeleteEmployee(int EmployeeId)
        {
            return employee.DeleteEmployee(EmployeeId);
        }

        /// <summary>
        /// Takes only a branch id; unlike most other downloads, there is no search text.
        /// </summary>
        public System.Data.DataTable EmployeeList_Download(int BranchId)
        {
            return employee.EmployeeList_Download(BranchId);
        }

        /// <summary>
        /// Takes no branch id, unlike the technician, service chef and car manager lists below.
        /// </summary>
        public IEnumerable<Employee> FillEmployeeList()
        {
            return employee.FillEmployeeList();
        }

        public IList<BloodGroup> BloodGroupList()
        {
            return employee.BloodGroupList();
        }

        public Employee EmployeeDetails(int EmployeeId)
        {
            return employee.EmployeeDetails(EmployeeId);
        }

        public IEnumerable<Employee> FillTechniciansList(int BranchId)
        {
            return employee.FillTechniciansList(BranchId);
        }

        public IEnumerable<Employee> FillServiceChefList(int BranchId)
        {
            return employee.FillServiceChefList(BranchId);
        }

        public IEnumerable<Employee> FillCarManagerList(int BranchId)
        {
            return employee.FillCarManagerList(BranchId);
        }

        /// <summary>
        /// UpdateEmployee and UpdateProfile both accept an Employee but reach different IEmployee
        /// members, so the method called decides which data-layer update runs.
        /// </summary>
        public bool UpdateProfile(Employee _Employee)
        {
            return employee.UpdateProfile(_Employee);
        }
    }
}
