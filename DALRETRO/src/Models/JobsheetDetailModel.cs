/*
 * Records one entry against a jobsheet: issue and out dates and times, working hours, diagnosis,
 * failure cause, troubleshooting and its location, plus an out flag and audit fields. It links to
 * its jobsheet through JobsheetId and carries lists of JobsheetProduct and InterventionItems rows,
 * types from the same namespace. JobDetails is a flat summary with no attributes that combines
 * jobsheet, staff, service, unit and vehicle text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class JobsheetDetailModel
    {
        public int JobsheetDetailId { get; set; }
        public int JobsheetId { get; set; }
        /// <summary>
        /// Dates and times are held as strings, so the only check is for a non-space character, and
        /// any text, such as "soon", passes.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Issue Date.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter Issue Date.")]
        public string IssueDate { get; set; }
        [Required(ErrorMessage = "Please Enter Issue Time.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter Issue Time.")]
        public string IssueTime { get; set; }
        [Required(ErrorMessage = "Please Enter Out Date.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter Out Date.")]
        public string OutDate { get; set; }
        [Required(ErrorMessage = "Please Select Out Time.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter out time.")]
        public string OutTime { get; set; }
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Note { get; set; }
        /// <summary>
        /// WorkingHours is a nullable decimal, so Required fails only on null. The pattern tests
        /// its text form, such as "7.5", which always contains a digit. No range limits the value,
        /// so 0 or negative hours are accepted.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Working Hours.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter Working Hours.")]
        public decimal? WorkingHours { get; set; }
       [Required(ErrorMessage = "Please Enter Diagnostic.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter Diagnostic.")]
        public string Diagnostic { get; set; }
        [Required(ErrorMessage = "Please enter cause of failure.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter cause of failure.")]
        public string CauseofFailure { get; set; }
        [Required(ErrorMessage = "Please Enter trouble shooting.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter trouble shooting.")]
        public string TroubleShooting { get; set; }
        /// <summary>
        /// The troubleshooting location is capped at 150 characters; Diagnostic, CauseofFailure and
        /// TroubleShooting have no length limit.
        /// </summary>
        [Required(ErrorMessage = "Please Enter location of trouble shooting.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter location of trouble shooting.")]
        [MaxLength(150, ErrorMessage = "Max length 150 characters")]
        public string LocationofTroubleshooting { get; set; }
        public bool IsOut { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        //others
        public IList<JobsheetProduct> JobsheetProductLists { get; set; }
        public IList<InterventionItems> InterventionItemList { get; set; }
        public string JobsheetNo { get; set; }
        public string VehicleNo { get; set; }
        public string TechnicianName { get; set; }
        public string lIssueDate { get; set; }
        public string lOutDate { get; set; }
    }

    public class JobDetails
    {
        public string JobsheetNo { get; set; }
        public string lJobsheetDate { get; set; }
        public string TechnicianName { get; set; }
        public string CarManagerName { get; set; }
        public string ServiceTypeName { get; set; }
        public string StructureUnitName { get; set; }
        public string VehicleNo { get; set; }
        public string MakeName { get; set; }
        public string MakeModelName { get; set; }
        /// <summary>
        /// VehicleAverage is a nullable double here, whereas JobsheetModel holds it as a string.
        /// </summary>
        public Nullable<double> VehicleAverage { get; set; }
    }
}
