/*
 * Carries a role name with its active flag, branch and audit fields. Only the name is validated.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class RoleModel
    {
        public int RoleId { get; set; }
        /// <summary>
        /// The name may use letters and spaces only, up to 50 characters, across the whole value.
        /// "Store Manager" passes, and "Admin2" fails on the digit.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Role Name."), RegularExpression(@"^[a-zA-Z ]+$", ErrorMessage = "Only Charaters are allowed."), MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string RoleName { get; set; }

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
