/*
 * Holds one color record: the name and code a user enters, checked by data-annotation attributes,
 * plus an active flag, branch id and insert/update audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class ColorModel
    {
        public int ColorId { get; set; }

        /// <summary>
        /// The pattern must match the whole value, so only letters and spaces pass, and Required
        /// rejects null, empty and all-space names. No length limit is set on the name.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Color Name.")]
        [RegularExpression(@"[a-zA-Z ]*$", ErrorMessage = "Only characters are allowed")]
        public string ColorName { get; set; }

        [Required(ErrorMessage = "Please Enter Color Code.")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter color code.")]
        [MaxLength(10, ErrorMessage = "Max length 10 characters")]
        public string ColorCode { get; set; }

        [MaxLength(100, ErrorMessage = "Max length 100 characters")]
        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? LastUpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
