/*
 * Holds a category with a code, name, description, active flag, branch id and nullable audit
 * fields; it has no logic.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Category
    {
        public int CategoryId
        {
            get;
            set;
        }
        /// <summary>
        /// CategoryCode and CategoryName are independent strings; no uniqueness or format is kept
        /// here.
        /// </summary>
        public string CategoryCode
        {
            get;
            set;
        }
        public string CategoryName
        {
            get;
            set;
        }
        public string Description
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
