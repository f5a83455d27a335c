/*
 * Carries a permit name with its active flag, branch and audit fields. Only the name is validated.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class PermitModel
    {
        public int PermitId { get; set; }
        /// <summary>
        /// The whole value must be letters and spaces, at most 50 characters: "National" passes,
        /// and "Zone 4" fails on the digit.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Permit"), RegularExpression(@"[a-zA-Z ]*$", ErrorMessage = "Only Alphabets are allowed"), MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string PermitName { get; set; }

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
