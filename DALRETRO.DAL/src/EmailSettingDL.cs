/*
 * Stores and reads SMTP settings rows through an Entity Framework context created per instance and
 * released by Dispose. Add and update copy an EmailSetting onto a tblEmailSetting, stamp the
 * current clock converted to Central European time, save at once and return false on any
 * exception. GetEmailSetting returns a single row for sending mail, while the list method searches
 * by server name within a branch.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DALRETRO.DAL
{
    public class EmailSettingDL : IEmailSetting, IDisposable
    {

        /// <summary>
        /// One context for all calls, so an entity found by Find is tracked and written by the
        /// following SaveChanges.
        /// </summary>
        private DALRETROEntities _dbContext;
        public EmailSettingDL()
        {
            _dbContext = new DALRETROEntities();
        }

        public bool AddEmailSetting(EmailSetting _EmailSetting)
        {
            try
            {
                // The password is stored exactly as passed in, alongside server, username, SSL
                // flag, port and branch.
                tblEmailSetting oEmailSetting = new tblEmailSetting {
                    SMTPServer = _EmailSetting.SMTPServer,
                    Username = _EmailSetting.Username,
                    Password = _EmailSetting.Password,
                    IsSSL  = _EmailSetting.IsSSL,
                    PortNo = _EmailSetting.PortNo,
                    UserId = _EmailSetting.UserId,
                    BranchId = _EmailSetting.BranchId,
                    InsertedDateTime =TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };
                _dbContext.tblEmailSettings.Add(oEmailSetting);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateEmailSetting(EmailSetting _EmailSetting)
        {
            try
            {
                // An unknown id makes Find return null, the next assignment throws, and the catch
                // returns false. UserId and InsertedDateTime are left unchanged.
                tblEmailSetting oEmailSetting = _dbContext.tblEmailSettings.Find(_EmailSetting.EmailSettingId);
                oEmailSetting.SMTPServer = _EmailSetting.SMTPServer;
                oEmailSetting.Username = _EmailSetting.Username;
                oEmailSetting.Password = _EmailSetting.Password;
                oEmailSetting.IsSSL = _EmailSetting.IsSSL;
                oEmailSetting.PortNo = _EmailSetting.PortNo;
                oEmailSetting.BranchId = _EmailSetting.BranchId;
                oEmailSetting.UpdateUserId = _EmailSetting.UpdateUserId;
                oEmailSetting.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public EmailSetting GetEmailSetting()
        {
            // No branch filter or ordering is applied, so with several rows the one returned is
            // whichever the database yields first; null when the table is empty.
            return _dbContext.tblEmailSettings.Select(s => new EmailSetting
            {
                EmailSettingId = s.EmailSettingId,
                SMTPServer = s.SMTPServer,
                Username = s.Username,
                Password = s.Password,
                IsSSL = s.IsSSL,
                PortNo = s.PortNo,
                BranchId = s.BranchId
            }).FirstOrDefault();
        }

        public EmailSettingList GetEmailSettingList(string SearchText, int BranchId)
        {
            EmailSettingList oEmailSettingList = new EmailSettingList();
            // Searches on the server name; LINQ to Entities makes Contains a LIKE match, so an
            // empty SearchText lists every setting of the branch with a server name.
            oEmailSettingList.EmailSettingLists = _dbContext.tblEmailSettings.Where(s =>  s.BranchId == BranchId && s.SMTPServer.Contains(SearchText)).Select(s => new EmailSetting
            {
                EmailSettingId = s.EmailSettingId,
                SMTPServer = s.SMTPServer,
                Username = s.Username,
                Password = s.Password,
                IsSSL = s.IsSSL,
                PortNo = s.PortNo,
                BranchId = s.BranchId
            }).OrderBy(s => s.SMTPServer).ToList();

            return oEmailSettingList;
        }

        public bool DeleteEmailSetting(int EmailSettingId)
        {
            try
            {
                // If the id is missing, Remove is given null and throws, and that and any failed
                // save return false.
                tblEmailSetting oEmailSetting = _dbContext.tblEmailSettings.Find(EmailSettingId);
                _dbContext.tblEmailSettings.Remove(oEmailSetting);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Stops the context from being disposed twice; later Dispose calls have no effect.
        /// </summary>
        private bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();
                }
            }
            this.disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
