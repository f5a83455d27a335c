/*
 * Holds one vehicle return for a booking and its booking detail: return date, a good-condition
 * flag, the final reading, branch and audit fields. It carries checklist and booklet lines, the
 * booking and vehicle numbers, source and destination names, and the vehicle id.
 */
using System;
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class VehicleReturn
    {
        public int VehicleReturnId { get; set; }
        public int BookingDetailId { get; set; }
        public int BookingId { get; set; }
        public System.DateTime ReturnDate { get; set; }
        public bool IsVehicleInGoodCondition { get; set; }
        public int FinalReading { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }

        /// <summary>
        /// Each checklist and booklet line carries its own BookingId, so a line's value can differ
        /// from this record's BookingId.
        /// </summary>
        public IList<VehicleReturnCheckList> VehicleReturnCheckLists { get; set; }
        public IList<VehicleReturnBookletDetail> VehicleReturnBookletDetailLists { get; set; }
        public string BookingNo { get; set; }
        public string VehicleNo { get; set; }
        public string SourceName { get; set; }
        public string DestinationName { get; set; }

        public int VehicleId { get; set; }
    }
}
