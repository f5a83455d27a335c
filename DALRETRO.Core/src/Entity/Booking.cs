/*
 * Holds one booking as mutable auto-properties with no logic. It carries ids for employee, source,
 * destination and branch, journey and return dates and times, three status flags, and nullable
 * audit fields. It also carries display strings for names and dates. Callers fill and read it
 * directly, and nothing here validates the values or links them to each other.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Booking
    {
        public int BookingId
        {
            get;
            set;
        }

        public string BookingNo
        {
            get;
            set;
        }

        public DateTime BookingDate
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
        /// NoofPassanger is a plain int that defaults to 0; no range is kept, so zero or negative
        /// counts pass through unchanged.
        /// </summary>
        public int NoofPassanger
        {
            get;
            set;
        }

        public DateTime JourneyDate
        {
            get;
            set;
        }

        /// <summary>
        /// JourneyTime and ReturnTime are full DateTime values separate from JourneyDate and
        /// ReturnDate; nothing combines or checks them, so a reader must pick the part it needs.
        /// </summary>
        public DateTime JourneyTime
        {
            get;
            set;
        }

        public int SourceId
        {
            get;
            set;
        }

        public int DestinationId
        {
            get;
            set;
        }

        public DateTime ReturnDate
        {
            get;
            set;
        }

        public DateTime ReturnTime
        {
            get;
            set;
        }

        public string Purpose
        {
            get;
            set;
        }

        /// <summary>
        /// IsInProcess, IsApproved and IsCompleted are independent bools, all false on a new
        /// instance; no rule here stops more than one from being true.
        /// </summary>
        public bool IsInProcess
        {
            get;
            set;
        }

        public bool IsApproved
        {
            get;
            set;
        }

        public bool IsCompleted
        {
            get;
            set;
        }

        public int BranchId
        {
            get;
            set;
        }

        /// <summary>
        /// The audit fields are nullable, so null means not recorded; the non-nullable ids and
        /// dates above read as 0 and DateTime.MinValue when unset instead.
        /// </summary>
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
        /// The name strings are filled separately from the matching ids; nothing keeps EmployeeName
        /// in step with EmployeeId, or the other names with their ids.
        /// </summary>
        public string EmployeeName
        {
            get;
            set;
        }

        public string SourceName
        {
            get;
            set;
        }

        public string DestinationName
        {
            get;
            set;
        }

        public string BranchName
        {
            get;
            set;
        }

        /// <summary>
        /// BookDate, StartDate and EndDate are text with no fixed format here and no link to
        /// BookingDate, JourneyDate or ReturnDate.
        /// </summary>
        public string BookDate
        {
            get;
            set;
        }

        public string StartDate
        {
            get;
            set;
        }

        public string EndDate
        {
            get;
            set;
        }
    }
}
