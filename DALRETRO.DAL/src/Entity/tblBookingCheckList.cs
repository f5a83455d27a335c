/*
 * Entity holding the state of one checklist item for one booking detail, recorded twice: IsProper
 * and Remark for the first check, and IsProperInReturn and ReturnRemark, with their own
 * Return-prefixed audit stamps, for the check on return.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public partial class tblBookingCheckList
    {
        public int BookingDetailCheckListId { get; set; }
        public int BookingDetailId { get; set; }
        public int BookingId { get; set; }
        /// <summary>
        /// Holds the item's key, which tblCheckListItem names CheckItemId; the navigation property
        /// below joins the two.
        /// </summary>
        public int CheckListItemId { get; set; }
        public bool IsProper { get; set; }
        public string Remark { get; set; }
        public bool IsProperInReturn { get; set; }
        public string ReturnRemark { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public Nullable<int> ReturnUserId { get; set; }
        public Nullable<System.DateTime> ReturnInsertedDateTime { get; set; }
        public Nullable<int> ReturnUpdateUserId { get; set; }
        public Nullable<System.DateTime> ReturnUpdateDateTime { get; set; }
    
        public virtual tblBookingDetail tblBookingDetail { get; set; }
        public virtual tblCheckListItem tblCheckListItem { get; set; }
    }
}
