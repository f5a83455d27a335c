/*
 * Holds a destination name for a branch, with an active flag and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class DestinationModel
    {
        public int DestinationId { get; set; }

        /// <summary>
        /// The pattern has no leading ^, but the whole value must still match, so only letters and
        /// spaces are accepted, up to 100 characters. Required rejects blank names.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Destination Name.")]
        [RegularExpression(@"[a-zA-Z ]*$", ErrorMessage = "Only Alphabets are allowed")]
        [MaxLength(100, ErrorMessage = "Max length 100 characters")]
        public string DestinationName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
