/*
 * Wraps a list of Employee items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class EmployeeList
    {
        public IList<Employee> EmployeeLists
        {
            get;
            set;
        }
    }
}
