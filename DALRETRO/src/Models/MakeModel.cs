/*
 * Carries a make name with its active flag, branch and audit fields. The name is the only
 * validated member.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class MakeModel
    {
        public int MakeId { get; set; }
        /// <summary>
        /// Any characters are allowed, but the value needs at least one non-space character and no
        /// more than 50 characters in total.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Make Name"), RegularExpression(@".*\S+.*", ErrorMessage = "Please enter make name"), MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string MakeName { get; set; }
       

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
