/*
 * Carries a license type name with an optional remark, plus the active flag, branch and audit
 * fields. Only the name and remark are validated.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class LicenseTypeModel
    {
        public int LicenseTypeId { get; set; }
        /// <summary>
        /// The pattern must cover the whole value, so only letters and spaces pass: "Heavy Vehicle"
        /// is accepted, and "Class 2" fails on the digit.
        /// </summary>
        [Required(ErrorMessage = "Please Enter License Type Name"), RegularExpression(@"[a-zA-Z ]*$", ErrorMessage = "Only Alphabets are allowed"), MaxLength(80, ErrorMessage = "Max length 80 characters")]
        public string LicenseTypeName { get; set; }
        /// <summary>
        /// Remark is optional; an empty value passes, and only a length over 500 fails.
        /// </summary>
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Remark { get; set; }

        //Auto 
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
