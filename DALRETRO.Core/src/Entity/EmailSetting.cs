/*
 * Holds mail server settings for a branch: server name, user name, password, SSL flag, optional
 * port, branch id and audit fields. It has no behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class EmailSetting
    {
        public int EmailSettingId
        {
            get;
            set;
        }
        public string SMTPServer
        {
            get;
            set;
        }
        public string Username
        {
            get;
            set;
        }
        public string Password
        {
            get;
            set;
        }
        public bool IsSSL
        {
            get;
            set;
        }
        /// <summary>
        /// PortNo is a nullable short, so null means no port was given.
        /// </summary>
        public short? PortNo
        {
            get;
            set;
        }
        public int BranchId
        {
            get;
            set;
        }
        /// <summary>
        /// UserId is a non-nullable int here, unlike the nullable UserId on the other types, so it
        /// reads 0 when unset.
        /// </summary>
        public int UserId
        {
            get;
            set;
        }
        public DateTime? InsertedDateTime
        {
            get;
            set;
        }
        public int? UpdateUserId
        {
            get;
            set;
        }
        public DateTime? UpdateDateTime
        {
            get;
            set;
        }
    }

    
}
