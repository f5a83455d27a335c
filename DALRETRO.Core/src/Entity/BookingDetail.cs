/*
 * Holds one dated detail of a booking: optional vehicle and driver ids, a self-drive flag, a start
 * reading, approval and audit fields, and two child lists of checklist results and booklet leaves.
 * A reject remark, an employee id, and notification type and role ids ride along with it. The
 * class has no logic.
 */
using System;
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class BookingDetail
    {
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

        public DateTime DetailDate
        {
            get;
            set;
        }

        /// <summary>
        /// VehicleId and DriverId are nullable, so null stands for not assigned; IsSelfDriver is a
        /// separate flag, and nothing here ties it to DriverId.
        /// </summary>
        public int? VehicleId
        {
            get;
            set;
        }

        public bool IsSelfDriver
        {
            get;
            set;
        }

        public int? DriverId
        {
            get;
            set;
        }

        /// <summary>
        /// StartReading is an int that defaults to 0; no range is checked.
        /// </summary>
        public int StartReading
        {
            get;
            set;
        }

        public bool IsApproved
        {
            get;
            set;
        }

        public int BranchId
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
        /// Both child lists are null until assigned. Their items carry their own BookingDetailId
        /// and BookingId, which this class neither sets nor checks.
        /// </summary>
        public IList<BookingCheckList> BookingCheckLists
        {
            get;
            set;
        }

        public IList<BookingBookletDetail> BookingBookletDetailLists
        {
            get;
            set;
        }

        public string RejectRemark
        {
            get;
            set;
        }

        public int EmployeeId
        {
            get;
            set;
        }

        /// <summary>
        /// NotificationTypeId and NotificationForRoleId are plain ints that read 0 when unset.
        /// </summary>
        public int NotificationTypeId
        {
            get;
            set;
        }

        public int NotificationForRoleId
        {
            get;
            set;
        }
    }
}
