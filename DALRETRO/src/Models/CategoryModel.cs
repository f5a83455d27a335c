/*
 * Describes a category by its short code, name and description, with an active flag, branch and
 * audit fields. Data annotations limit all three text fields to letters, digits and spaces.
 */
using System;
using System.Web;

namespace DALRETRO.Models
{
    using System.ComponentModel.DataAnnotations;

    public class CategoryModel
    {
        public int CategoryId { get; set; }

		/// <summary>
		/// At most five characters are allowed, so "AB 12" passes and "ABC123" fails on length.
		/// </summary>
		[Required(ErrorMessage = "Please Enter Category Code")]
		[RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
		[MaxLength(5, ErrorMessage="Max length 5 characters")]
        public string CategoryCode { get; set; }

		[Required(ErrorMessage = "Please Enter Category Name")]
		[RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
		[MaxLength(70, ErrorMessage="Max length 70 characters")]
        public string CategoryName { get; set; }

		/// <summary>
		/// The description is optional, but when given it may not contain punctuation. For example,
		/// "Tyres, wheels" fails because of the comma.
		/// </summary>
		[RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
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
