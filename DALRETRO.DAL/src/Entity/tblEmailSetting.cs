/*
 * Mail-server settings for one branch: server, credentials, SSL flag and port, plus audit fields.
 * Here UserId is required.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblEmailSetting
    {
        public int EmailSettingId { get; set; }
        public string SMTPServer { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsSSL { get; set; }
        /// <summary>
        /// PortNo is nullable, so a row may carry no port. As a short it holds values up to 32767.
        /// </summary>
        public Nullable<short> PortNo { get; set; }
        public int BranchId { get; set; }
        public int UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
