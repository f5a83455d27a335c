/*
 * Holds an SMS server URL and key, with flags for whether the setting is active and whether it is
 * the default, plus branch and audit fields.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class SMSSettingModel
    {
        public int SMSSettingId { get; set; }
        /// <summary>
        /// The URL is only checked for presence, for a non-space character, and for a length of up
        /// to 500. Its form as a URL is not checked.
        /// </summary>
        [Required(ErrorMessage = "Please Enter SMS Server URL"), RegularExpression(@".*\S+.*", ErrorMessage = "Please enter sms server url"), MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string SMSServerURL { get; set; }
        /// <summary>
        /// The key has no length limit; it gets only the presence and non-blank checks.
        /// </summary>
        [Required(ErrorMessage = "Please Enter SMS Key"), RegularExpression(@".*\S+.*", ErrorMessage = "Please enter sms key")]
        public string SMSKey { get; set; }
        public bool IsActive { get; set; }
        public bool IsDefault { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
