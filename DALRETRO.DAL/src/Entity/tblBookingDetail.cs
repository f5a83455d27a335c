/*
 * Entity for one dated line under a booking: the assigned vehicle, whether the employee drives or
 * a driver is assigned, the start reading, approval with a reject remark, and audit stamps. Its
 * constructor starts the checklist collection empty so checklist rows can be attached before
 * saving.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblBookingDetail
    {
        public tblBookingDetail()
        {
            this.tblBookingCheckLists = new HashSet<tblBookingCheckList>();
        }
    
        public int BookingDetailId { get; set; }
        public int BookingId { get; set; }
        public System.DateTime DetailDate { get; set; }
        public Nullable<int> VehicleId { get; set; }
        public bool IsSelfDriver { get; set; }
        public Nullable<int> DriverId { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 when never set.
        /// </summary>
        public int StartReading { get; set; }
        public bool IsApproved { get; set; }
        public string RejectRemark { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual tblBooking tblBooking { get; set; }
        public virtual ICollection<tblBookingCheckList> tblBookingCheckLists { get; set; }
    }
}
