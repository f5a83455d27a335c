/*
 * Carries a status name and a short status code, with the active flag, branch and audit fields.
 * The name and code are the validated members.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class StatusModel
    {
        public int StatusId { get; set; }
        [Required(ErrorMessage = "Please Enter Status Name"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed."), MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string StatusName { get; set; }
        /// <summary>
        /// The code follows the same character rule as the name but has a tighter limit. "ON HOLD"
        /// passes, and "INPROGRESS1" fails at 11 characters.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Status Code"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed."), MaxLength(10, ErrorMessage = "Max length 10 characters")]
        public string StatusCode { get; set; }

        //Auto 
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
