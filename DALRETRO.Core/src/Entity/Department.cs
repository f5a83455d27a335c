/*
 * Holds a department with a name, active flag, branch id and nullable audit fields, and has no
 * behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Department
    {
        public int DepartmentId
        {
            get;
            set;
        }
        public string DepartmentName
        {
            get;
            set;
        }
        public bool IsActive
        {
            get;
            set;
        }
        /// <summary>
        /// BranchId is a non-nullable int that reads 0 when unset, while the audit fields below
        /// read null.
        /// </summary>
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
