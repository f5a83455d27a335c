/*
 * Holds one checklist result for a booking detail: whether the item was proper with a remark, the
 * same pair for the return, two sets of nullable audit fields, and the item's name for display. It
 * has no behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class BookingCheckList    {

        /// <summary>
        /// BookingDetailCheckListId is the row's own id; BookingDetailId and BookingId are both
        /// kept, and nothing checks that they match.
        /// </summary>
        public int BookingDetailCheckListId
        {
            get;
            set;
        }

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

        public int CheckListItemId
        {
            get;
            set;
        }

        /// <summary>
        /// IsProper with Remark and IsProperInReturn with ReturnRemark are independent pairs; the
        /// bools default to false, so an unset result reads the same as not proper.
        /// </summary>
        public bool IsProper
        {
            get;
            set;
        }

        public string Remark
        {
            get;
            set;
        }

        public bool IsProperInReturn
        {
            get;
            set;
        }

        public string ReturnRemark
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

        /// <summary>
        /// CheckListItemName is filled apart from CheckListItemId and is not kept in step with it.
        /// </summary>
        public string CheckListItemName
        {
            get;
            set;
        }
    }

    
}
