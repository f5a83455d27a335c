/*
 * Wraps a list of EmployeeType items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class EmployeeTypeList
    {
        public IList<EmployeeType> EmployeeTypeLists
        {
            get;
            set;
        }
    }
}
