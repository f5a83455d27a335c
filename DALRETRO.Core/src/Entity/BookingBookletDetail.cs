/*
 * Records one booklet leaf tied to a booking detail: booklet id and number, leaf number, two
 * status flags, and two sets of nullable audit fields, one plain and one prefixed Return. It is a
 * plain data holder with no behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class BookingBookletDetail
    {
        public int BookingBookletDetailId
        {
            get;
            set;
        }

        /// <summary>
        /// BookingDetailId and BookingId are both stored, so a row names its booking directly as
        /// well as through its detail; nothing here checks that they agree.
        /// </summary>
        public int BookingDetailId
        {
            get;
            set;
        }

        public int BookingId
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
        /// BookletNo is text while BookletId is an int; each is set independently.
        /// </summary>
        public string BookletNo
        {
            get;
            set;
        }

        public int BookletLeafNo
        {
            get;
            set;
        }

        /// <summary>
        /// IsAlloted and IsUsed are separate flags, false by default, with no rule between them in
        /// this class.
        /// </summary>
        public bool IsAlloted
        {
            get;
            set;
        }
        
        public bool IsUsed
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
        /// The Return audit fields are null until set and are kept apart from UserId and the other
        /// first-pass audit fields.
        /// </summary>
        public int? ReturnUserId
        {
            get;
            set;
        }

        public DateTime? ReturnInsertedDateTime
        {
            get;
            set;
        }

        public int? ReturnUpdateUserId
        {
            get;
            set;
        }

        public DateTime? ReturnUpdateDateTime
        {
            get;
            set;
        }
    }

    
}
