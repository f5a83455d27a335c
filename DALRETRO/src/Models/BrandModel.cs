/*
 * Describes a brand with its name, optional description, active flag, branch and audit fields,
 * validated through data-annotation attributes.
 */
using System;
using System.Web;

namespace DALRETRO.Models
{
    using System.ComponentModel.DataAnnotations;

    public class BrandModel
    {
        public int BrandId { get; set; }

        /// <summary>
        /// The name may hold only letters, digits and spaces, up to 50 characters. "Alpha 2" passes
        /// and "Alpha-2" fails.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Brand Name.")]
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers are allowed.")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string BrandName { get; set; }       
        
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
