/*
 * Describes a booklet of numbered leaves by its number, first and last leaf numbers, remark,
 * active flag, branch and audit fields, validated through data-annotation attributes.
 */
using System;
using System.Web;

namespace DALRETRO.Models
{
    using System.ComponentModel.DataAnnotations;

    public class BookletModel 
    {
        public int BookletId { get; set; }

		[Required(ErrorMessage = "Please Enter Booklet No")]
		[RegularExpression(@".*\S+.*", ErrorMessage = "Please enter booklet no")]
        public string BookletNo { get; set; }

        /// <summary>
        /// Nothing here checks the start and end numbers against each other, so a start of 50 with
        /// an end of 1 passes.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Booklet Start No")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter booklet start no")]
        public int? BookletStartNo { get; set; }

        [Required(ErrorMessage = "Please Enter Booklet End No")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter booklet end no")]
        public int? BookletEndNo { get; set; }

        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
