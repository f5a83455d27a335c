/*
 * Holds a booking request as it is entered on a form and shown in lists: the employee, passenger
 * count, source and destination, journey and return dates and times, purpose, status flags, audit
 * fields and display-only names. Dates and times are stored as strings, so any parsing or
 * formatting happens outside this class. Validation comes only from data-annotation attributes.
 */
using System;
using System.Web;

namespace DALRETRO.Models
{
    using System.ComponentModel.DataAnnotations;

    public class BookingModel
    {
        public int BookingId { get; set; }
        public string BookingNo { get; set; }
        public string BookingDate { get; set; }

        /// <summary>
        /// EmployeeId, SourceId and DestinationId are plain ints that default to 0, and Required
        /// treats 0 as a present value.
        /// </summary>
        [Required(ErrorMessage = "Please Select Employee Name.")]
        public int EmployeeId { get; set; }

        /// <summary>
        /// This is nullable, so an empty passenger field binds to null and Required rejects it with
        /// this message.
        /// </summary>
        [Required(ErrorMessage = "Please Enter No. of Passanger.")]
        public int? NoofPassanger { get; set; }

        /// <summary>
        /// The journey and return dates and times carry no validation attribute, so any text or
        /// null is accepted here.
        /// </summary>
        public string JourneyDate { get; set; }
       
        public string JourneyTime { get; set; }
       
        [Required(ErrorMessage = "Please Select Journey Source.")]
        public int SourceId { get; set; }
       
        [Required(ErrorMessage = "Please Select Journey Destination.")]
        public int DestinationId { get; set; }
       
        public string ReturnDate { get; set; }
       
        public string ReturnTime { get; set; }
       
        [Required(ErrorMessage = "Please Enter Purpose.")]
        public string Purpose { get; set; }
        public bool IsInProcess { get; set; }
        public bool IsApproved { get; set; }
        public bool IsCompleted { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        public string StatusClass { get; set; }

        #region BindGrid

        public string SourceName { get; set; }
        public string DestinationName { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeNo { get; set; }
        public string RFID { get; set; }
        public string EmployeeType { get; set; }
        public string DepartmentName { get; set; }
        public string BranchName { get; set; }
        public string MobileNo { get; set; }
        public string EmailId { get; set; }
        public int SrNo { get; set; }

        #endregion BindGrid
    }
}
