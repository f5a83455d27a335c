/*
 * Holds a journey type with a name, active flag, branch id and nullable audit fields, and has no
 * behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class JourneyType
    {
        public int JourneyTypeId
        {
            get;
            set;
        }
        public string JourneyTypeName
        {
            get;
            set;
        }
        /// <summary>
        /// IsActive defaults to false, so a new instance is inactive until set.
        /// </summary>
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
