/*
 * Stores a branch's SMTP connection settings (server, login, SSL flag and port) with audit fields.
 * Server, username and password are each required, non-blank and at most 50 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class EmailSettingModel
    {
        public int EmailSettingId { get; set; }
        [Required(ErrorMessage = "Please Enter SMTP Server")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter smtp server")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string SMTPServer { get; set; }
        [Required(ErrorMessage = "Please Enter Username")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter username")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string Username { get; set; }

        [Required(ErrorMessage = "Please Enter Password")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter password")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string Password { get; set; }
        /// <summary>
        /// IsSSL defaults to false and PortNo to null; neither carries a validation attribute.
        /// </summary>
        public bool IsSSL { get; set; }
        public short? PortNo { get; set; }
        public int BranchId { get; set; }
        /// <summary>
        /// Unlike the nullable UserId in the other models here, this one is a plain int and
        /// defaults to 0.
        /// </summary>
        public int UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
