/*
 * Holds one unit record for model binding and validation: an id, a chosen unit type, a code and
 * name limited to letters, digits and spaces, a remark, an active flag, a branch and nullable
 * audit fields. Validation comes only from the DataAnnotations attributes. The properties without
 * attributes are accepted as given.
 */
#region Using

using System;
using System.ComponentModel.DataAnnotations;

#endregion

namespace DALRETRO.Models
{
    public class UnitModel
    {
        public int UnitId { get; set; }
        [Required(ErrorMessage = "Please Select Unit Type")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select Unit Type")]
        public int UnitTypeId { get; set; }
        /// <summary>
        /// UnitCode is optional because the regular expression and MaxLength checks both let null
        /// or empty text pass, so it fails only when it has more than 3 characters or holds
        /// something other than letters, digits and spaces.
        /// </summary>
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        [MaxLength(3, ErrorMessage = "Max length 3 characters")]
        public string UnitCode { get; set; }

        [Required(ErrorMessage = "Please Enter Unit Name")]
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string UnitName { get; set; }

        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Remark { get; set; }

        public bool IsActive { get; set; }

        public int BranchId { get; set; }

        public Nullable<int> UserId { get; set; }

        public Nullable<System.DateTime> InsertedDateTime { get; set; }

        public Nullable<int> UpdateUserId { get; set; }

        public Nullable<System.DateTime> UpdateDateTime { get; set; }

        public string UnitType { get; set; }

        public string StatusClass { get; set; }
    }
}
