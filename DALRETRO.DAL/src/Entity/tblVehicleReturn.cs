/*
 * Records the return of the vehicle for one booking, which is reached through the BookingId
 * property and the tblBooking object, along with its date, condition, final reading and audit
 * fields.
 */
using System;

namespace DALRETRO.DAL.Entity
{
    public partial class tblVehicleReturn
    {
        public int VehicleReturnId { get; set; }
        public int BookingId { get; set; }
        public DateTime ReturnDate { get; set; }
        public bool IsVehicleInGoodCondition { get; set; }
        /// <summary>
        /// Non-nullable, so an unset reading is zero, not missing.
        /// </summary>
        public int FinalReading { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }

        public virtual tblBooking tblBooking { get; set; }
    }
}
