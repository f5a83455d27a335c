/*
 * Holds an employee type with a name, active flag, branch id and nullable audit fields, and has no
 * behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class EmployeeType
    {
        /// <summary>
        /// Employee keeps EmployeeTypeId and EmployeeTypeName as its own values, so changing a name
        /// on this object does not change names already held on Employee instances.
        /// </summary>
        public int EmployeeTypeId
        {
            get;
            set;
        }
        public string EmployeeTypeName
        {
            get;
            set;
        }
        public bool IsActive
        {
            get;
            set;
        }
        public int BranchId
        {
            get;
            set;
        }
        public int? UserId
        {
            get;
            set;
        }
        public DateTime? InsertedDateTime
        {
            get;
            set;
        }
        public int? UpdateUserId
        {
            get;
            set;
        }
        public DateTime? LastUpdateDateTime
        {
            get;
            set;
        }
    }

    
}
