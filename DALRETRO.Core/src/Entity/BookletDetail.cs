/*
 * Holds one leaf of a booklet: its booklet id, leaf number, used and active flags, audit fields
 * and a string Id. No logic is attached.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class BookletDetail
    {
        public int BookletDetailId
        {
            get;
            set;
        }
        public int BookletId
        {
            get;
            set;
        }
        /// <summary>
        /// BookletLeafNo is an int that reads 0 when unset; nothing here checks it against the
        /// booklet's start and end numbers.
        /// </summary>
        public int BookletLeafNo
        {
            get;
            set;
        }
        public bool IsUsed
        {
            get;
            set;
        }
        public bool IsActive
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
        public DateTime? UpdateDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Id is a string separate from the int BookletDetailId; the two are not linked in this
        /// class.
        /// </summary>
        public string Id
        {
            get;
            set;
        }
    }

    
}
