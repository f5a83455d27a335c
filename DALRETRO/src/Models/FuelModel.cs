/*
 * Holds a fuel name for a branch, with an active flag and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class FuelModel
    {
        public int FuelId { get; set; }
        /// <summary>
        /// Required rejects null or all-space names and the pattern needs a non-space character.
        /// MaxLength caps the name at 50 characters of any kind.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Fuel Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter fuel name")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string FuelName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
