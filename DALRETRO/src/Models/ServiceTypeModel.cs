/*
 * Carries a service type name with its active flag, branch and audit fields. Only the name is
 * validated.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class ServiceTypeModel
    {
        public int ServiceTypeId { get; set; }
        /// <summary>
        /// The name allows up to 100 letters, digits or spaces across the whole value. "Oil Change
        /// 2" passes, and "Oil-Change" fails on the hyphen.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Service Type Name"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed."), MaxLength(100, ErrorMessage = "Max length 100 characters")]
        public string ServiceTypeName { get; set; }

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
