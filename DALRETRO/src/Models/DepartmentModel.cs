/*
 * Holds a department record for a branch, with an active flag and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class DepartmentModel
    {
        public int DepartmentId { get; set; }

        /// <summary>
        /// The name may hold only ASCII letters and spaces, up to 50 characters, so "Sales Team"
        /// passes and "R&amp;D" fails on the ampersand.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Designation Name.")]
        [RegularExpression(@"^[a-zA-Z ]+$", ErrorMessage = "Only Alphabets are allowed.")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string DepartmentName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
