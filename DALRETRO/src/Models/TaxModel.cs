/*
 * Carries a tax name and percentage with the active flag, branch and audit fields. The name and
 * percentage are validated.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class TaxModel
    {
        public int TaxId { get; set; }
        [Required(ErrorMessage = "Please Enter Tax Name"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed."), MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string TaxName { get; set; }
        /// <summary>
        /// The range is inclusive from 1 to 100: 18.5 passes, while 0.5 and 100.01 fail. A
        /// non-nullable decimal always has a value, so Required alone does not reject zero; the
        /// range check does.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Tax Percent"), Range(1d, 100d, ErrorMessage = "Please enter a Amount between 1.00 and 100.00")]
        public decimal TaxPercent { get; set; }

        //Auto 
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
