/*
 * Holds an insurance type name for a branch, with an active flag and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class InsuranceTypeModel
    {
        public int InsuranceTypeId { get; set; }

        /// <summary>
        /// The name must be non-blank and at most 100 characters. Punctuation and digits are
        /// allowed, so "Third-party 2" passes.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Insurance Type Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter insurance type")]
        [MaxLength(100, ErrorMessage = "Max length 100 characters")]
        public string InsuranceTypeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
