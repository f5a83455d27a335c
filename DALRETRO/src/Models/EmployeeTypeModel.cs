/*
 * Holds an employee type name for a branch, with an active flag and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class EmployeeTypeModel
    {
        public int EmployeeTypeId { get; set; }

        /// <summary>
        /// The name must be non-blank and at most 50 characters, and any characters are allowed, so
        /// "Part-time (night)" passes.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Employee Type Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter employee type name")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string EmployeeTypeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
