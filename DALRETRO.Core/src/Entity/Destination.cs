/*
 * Holds a destination name with an active flag, branch id and nullable audit fields; it has no
 * logic.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Destination
    {
        public int DestinationId
        {
            get;
            set;
        }
        public string DestinationName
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
        /// <summary>
        /// The update time here is named UpdateDateTime, while several other lookup types use
        /// LastUpdateDateTime.
        /// </summary>
        public DateTime? UpdateDateTime
        {
            get;
            set;
        }
    }

    
}
