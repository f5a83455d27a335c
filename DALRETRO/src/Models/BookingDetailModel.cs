/*
 * Carries one booking-detail record between forms and data code: the vehicle, driver and starting
 * odometer reading assigned to a booking, its approval and progress flags, audit fields, a
 * checklist and a list of booklet leaves, copies of the parent booking's fields, and display text
 * for grids. Data-annotation attributes on the vehicle, driver and reading properties are the
 * class's only validation. Every other member is plain get/set storage. BookingCheckList and
 * BookingBookletDetail are the element types of the two lists.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace DALRETRO.Models
{
    #region BookingDetail

    public class BookingDetailModel
    {
        public int BookingDetailId { get; set; }
        public int BookingId { get; set; }
        public DateTime DetailDate { get; set; }

        /// <summary>
        /// Required rejects a null VehicleId. The pattern asks for at least one non-space character
        /// and is tested against the number's text form, so an id of 5 is checked as "5".
        /// </summary>
        [Required(ErrorMessage = "Please Select Vehicle")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select Vehicle")]
        public int? VehicleId { get; set; }
        public bool IsSelfDriver { get; set; }
        [Required(ErrorMessage = "Please Select Driver")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select Driver")]
        public int? DriverId { get; set; }
        /// <summary>
        /// StartReading is a plain int, so it holds 0 when never set. The pattern is tested against
        /// its text form, such as "12500".
        /// </summary>
        [Required(ErrorMessage = "Please Enter Odometer Reading")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter Odometer Reading")]
        public int StartReading { get; set; }
        /// <summary>
        /// IsApproved, IsInProcess and IsCompleted are independent booleans, and nothing in this
        /// class keeps them mutually exclusive.
        /// </summary>
        public bool IsApproved { get; set; }
        public bool IsInProcess { get; set; }
        public bool IsCompleted { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        /// <summary>
        /// Both lists are null until something assigns them, so code that loops over them must
        /// create them or check for null first.
        /// </summary>
        public IList<BookingCheckList> BookingCheckLists { get; set; }
        public IList<BookingBookletDetail> BookingBookletDetailLists { get; set; }
        /// <summary>
        /// This is a string here, while BookingBookletDetail.BookletLeafNo is an int, so comparing
        /// the two needs a conversion.
        /// </summary>
        public string BookletLeafNo { get; set; }  // For Bind Checked bookletDetail
        public string URL { get; set; }
        public string ReturnURL { get; set; }
        public int NotificationTypeId { get; set; }
        public int NotificationForRoleId { get; set; }

        #region BookingModel

        /// <summary>
        /// These copy the parent booking's fields with dates and times typed as DateTime, whereas
        /// BookingModel keeps the same values as strings.
        /// </summary>
        public string BookingNo { get; set; }
        public DateTime BookingDate { get; set; }
        public int EmployeeId { get; set; }
        public int NoofPassanger { get; set; }
        public DateTime JourneyDate { get; set; }
        public DateTime JourneyTime { get; set; }
        public int SourceId { get; set; }
        public int DestinationId { get; set; }
        public DateTime ReturnDate { get; set; }
        public DateTime ReturnTime { get; set; }
        public string Purpose { get; set; }

        #endregion BookingModel

        public string StatusClass { get; set; }

        #region BindGrid
        public string SourceName { get; set; }
        public string DestinationName { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeNo { get; set; }
        public string EmployeeType { get; set; }
        public string DepartmentName { get; set; }
        public string BranchName { get; set; }
        public string MobileNo { get; set; }
        public string EmailId { get; set; }
        public int SrNo { get; set; }
        /// <summary>
        /// These hold dates already formatted as text for grid display, separate from the DateTime
        /// values FromDate and ToDate.
        /// </summary>
        public string BookDate { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        #endregion BindGrid

        public string RejectRemark { get; set; }
    }
    #endregion BookingDetail

    #region BookingCheckList

    /// <summary>
    /// Element of BookingCheckLists: pairs a checklist item's id and name with the boolean
    /// IsProper.
    /// </summary>
    public class BookingCheckList
    {
        public int CheckListItemId { get; set; }
        public string ItemName { get; set; }
        public bool IsProper { get; set; }
    }
    #endregion BookingCheckList

    #region BookingBookletDetail

    /// <summary>
    /// Element of BookingBookletDetailLists: identifies one numbered leaf of a booklet, with the
    /// flag IsAlloted.
    /// </summary>
    public class BookingBookletDetail
    {
        public int BookletId { get; set; }
        public string BookletNo { get; set; }
        public int BookletLeafNo { get; set; }
        public bool IsAlloted { get; set; }
    }
    #endregion BookingBookletDetail
}
