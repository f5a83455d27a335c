/*
 * Holds a brand with a name, description, active flag, branch id and nullable audit fields, and
 * has no behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Brand
    {
        public int BrandId
        {
            get;
            set;
        }
        public string BrandName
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
        /// <summary>
        /// BranchId is non-nullable, so an unset value reads as 0 rather than null, unlike the
        /// audit ids below.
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
