/*
 * Wraps a list of Department items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class DepartmentList
    {
        public IList<Department> DepartmentLists
        {
            get;
            set;
        }
    }
}
