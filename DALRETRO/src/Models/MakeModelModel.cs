/*
 * Carries a model name tied to a make by MakeId, with an optional remark, branch and audit fields.
 * MakeName is an unvalidated string that sits beside the id.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class MakeModelModel
    {
        public int MakeModelId { get; set; }
        /// <summary>
        /// The pattern is checked against the number's text form. For example, 3 becomes "3", which
        /// contains a non-space character, so any int value passes this check.
        /// </summary>
        [Required(ErrorMessage = "Please Select Make"),RegularExpression(@".*\S+.*", ErrorMessage = "Please select make")]
        public int MakeId { get; set; }
        [Required(ErrorMessage = "Please Enter Model Name"), RegularExpression(@".*\S+.*", ErrorMessage = "Please enter model name"), MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string ModelName { get; set; }
        /// <summary>
        /// Remark is optional; only a value longer than 500 characters fails.
        /// </summary>
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Remark { get; set; }
        public int BranchId { get; set; }

        //Auto 
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
        public string MakeName { get; set; }
    }
}
