/*
 * Carries the return of a booked vehicle: the booking it closes, a return date as text, a
 * condition flag, a required final odometer reading and nullable audit fields. It also holds two
 * lists of per-booking rows, one for checklist items and one for booklet leaves. Display fields
 * such as the booking number, vehicle number, source and destination names sit beside the ids
 * without validation.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

#endregion

namespace DALRETRO.Models
{
    public class VehicleReturnModel
    {
        public int VehicleReturnId { get; set; }

        public int BookingId { get; set; }

        public string ReturnDate { get; set; }

        public bool IsVehicleInGoodCondition { get; set; }

        /// <summary>
        /// Null fails Required, and the reading must lie from 0 to 9999999 inclusive. So 120500
        /// passes, while -1 and 10000000 both fail.
        /// </summary>
        [Display(Name = "Odometer Reading")]
        [Required(ErrorMessage = "Please Enter Odometer Reading.")]
        [Range(0, 9999999, ErrorMessage = "Please Enter Valid Odometer Reading")]
        public Nullable<int> FinalReading { get; set; }

        public int BranchId { get; set; }

        public Nullable<int> UserId { get; set; }

        public Nullable<System.DateTime> InsertedDateTime { get; set; }

        public Nullable<int> UpdateUserId { get; set; }

        public Nullable<System.DateTime> UpdateDateTime { get; set; }

        public IList<VehicleReturnCheckList> VehicleReturnCheckLists { get; set; }

        public IList<VehicleReturnBookletDetail> VehicleReturnBookletDetailLists { get; set; }
        public string BookingNo { get; set; }

        public string VehicleNo { get; set; }
        public string SourceName { get; set; }
        public string DestinationName { get; set; }

        public string StatusClass { get; set; }
        public int VehicleId { get; set; }
        public string URL { get; set; }
    }

    public class VehicleReturnCheckList
    {
        public int BookingId { get; set; }
        public int CheckListItemId { get; set; }
        public string ItemName { get; set; }
        public bool IsProper { get; set; }
        /// <summary>
        /// Each checklist row keeps two separate flags for one item, IsProper and IsProperInReturn,
        /// so both values are stored together in the same row.
        /// </summary>
        public bool IsProperInReturn { get; set; }
    }

    public class VehicleReturnBookletDetail
    {
        public int BookingId { get; set; }
        public int BookletId { get; set; }
        public string BookletNo { get; set; }
        public int BookletLeafNo { get; set; }
        public bool IsAlloted { get; set; }
        public bool IsUsed { get; set; }
    }
}
