/*
 * Entity for one booking row: the requesting EmployeeId, passenger count, source and destination
 * ids, journey and return date and time, purpose, status flags and audit stamps. The constructor
 * starts both navigation collections empty so details and returns can be added before saving; EF
 * fills them from related rows when a booking is loaded.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblBooking
    {
        public tblBooking()
        {
            this.tblBookingDetails = new HashSet<tblBookingDetail>();
            this.tblVehicleReturns = new HashSet<tblVehicleReturn>();
        }
    
        public int BookingId { get; set; }
        public string BookingNo { get; set; }
        public System.DateTime BookingDate { get; set; }
        public int EmployeeId { get; set; }
        public int NoofPassanger { get; set; }
        public System.DateTime JourneyDate { get; set; }
        public System.DateTime JourneyTime { get; set; }
        public int SourceId { get; set; }
        public int DestinationId { get; set; }
        public System.DateTime ReturnDate { get; set; }
        public System.DateTime ReturnTime { get; set; }
        public string Purpose { get; set; }
        /// <summary>
        /// The three status flags are independent; nothing in this class keeps them consistent with
        /// each other.
        /// </summary>
        public bool IsInProcess { get; set; }
        public bool IsApproved { get; set; }
        public bool IsCompleted { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual ICollection<tblBookingDetail> tblBookingDetails { get; set; }
        public virtual ICollection<tblVehicleReturn> tblVehicleReturns { get; set; }
    }
}
