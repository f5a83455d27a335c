/*
 * Entity recording that a numbered leaf of a booklet is allotted to, or used by, a booking detail.
 * Besides the plain audit stamps it keeps a second, Return-prefixed set, all nullable so a row can
 * exist before either is filled.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public partial class tblBookingBookletDetail
    {
        public int BookingBookletDetailId { get; set; }
        public int BookingDetailId { get; set; }
        public int BookingId { get; set; }
        public int BookletId { get; set; }
        public int BookletLeafNo { get; set; }
        public bool IsAlloted { get; set; }
        public bool IsUsed { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public Nullable<int> ReturnUserId { get; set; }
        public Nullable<System.DateTime> ReturnInsertedDateTime { get; set; }
        public Nullable<int> ReturnUpdateUserId { get; set; }
        public Nullable<System.DateTime> ReturnUpdateDateTime { get; set; }
    
        /// <summary>
        /// Both of these navigation properties point at this same entity type; this class never
        /// sets them.
        /// </summary>
        public virtual tblBookingBookletDetail tblBookingBookletDetail1 { get; set; }
        public virtual tblBookingBookletDetail tblBookingBookletDetail2 { get; set; }
        public virtual tblBooklet tblBooklet { get; set; }
    }
}
