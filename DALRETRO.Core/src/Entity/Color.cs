/*
 * Holds a colour with a name, code, remark, active flag, branch id and audit fields, and has no
 * behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Color
    {
        public int ColorId
        {
            get;
            set;
        }
        public string ColorName
        {
            get;
            set;
        }
        public string ColorCode
        {
            get;
            set;
        }
        public string Remark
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
        /// <summary>
        /// The updating user is named LastUpdateUserId here, where the other types use
        /// UpdateUserId; code that copies audit fields between types has to use this name.
        /// </summary>
        public int? LastUpdateUserId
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
