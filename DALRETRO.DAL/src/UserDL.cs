/*
 * Reads and records user logins through one Entity Framework context that each instance owns.
 * ValidateUser fetches the stored credentials of an active login so the caller can check them, and
 * AddUserActivity then writes a login row. IsUniqueLoginID keeps user names unique across all
 * users, ignoring case and outer spaces. Dispose releases the context.
 */
using DALRETRO.DAL.Entity;
using DALRETRO.Core.Entity;
using System;
using System.Linq;
using DALRETRO.Core.Repository;

namespace DALRETRO.DAL
{
    public class UserDL : IUser
    {
        private DALRETROEntities _dbContext;
        private bool disposed = false;

        public UserDL()
        {
            _dbContext = new DALRETROEntities();
        }

        /// <summary>
        /// Finds the active login with this user name (compared like IsUniqueLoginID, ignoring case
        /// and outer spaces) and returns its ids, the stored (encrypted) password and the
        /// employee's photo; the caller checks the password. Null when no such login exists.
        /// </summary>
        public LoginCredential ValidateUser(LoginCredential loginCredential)
        {
            // A null user name is treated as empty instead of throwing.
            string _UserName = (loginCredential.UserName ?? string.Empty).Trim().ToLower();
            // Because this is an inner join, a user with no matching employee row is never found.
            // Both IsActive and IsLoginActive must be true.
            return (from u in _dbContext.tblUsers
                    join e in _dbContext.tblEmployees on u.EmployeeId equals e.EmployeeId
                    where u.Username.Trim().ToLower() == _UserName && u.IsActive && u.IsLoginActive
                    select new LoginCredential
                    {
                        UserId = u.UserId,
                        EmployeeId = u.EmployeeId,
                        RoleId = u.RoleId,
                        BranchId = u.BranchId,
                        EmployeeTypeId = e.EmployeeTypeId,
                        UserName = u.Username,
                        Password = u.Password,
                        UserImage = e.DriverPhoto
                    }).FirstOrDefault();
        }
        public bool AddUserActivity(UserActivity userActivity)
        {
            try
            {
                // Every entry is marked as successful. LoginDate and InsertedDateTime come from
                // two separate clock reads, so they can differ slightly.
                var _useractivity = new tblUserActivity
                {
                    UserId = userActivity.UserId,
                    LoginDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                    IsSuccessful = true,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                };
                _dbContext.tblUserActivities.Add(_useractivity);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool IsUniqueLoginID(string Username, int UserID)
        {
            int total = 0;

            // A UserID of 0 means a new user; otherwise that user is excluded, so keeping one's
            // own name passes. The check covers every branch and includes inactive users.
            if (UserID == 0)
            {

                total = _dbContext.tblUsers.Where(u => u.Username.Trim().ToLower() == Username.Trim().ToLower()).Count();
                if (total == 0)
                {
                    return true;
                }
            }
            else
            {
                total = _dbContext.tblUsers.Where(u => u.Username.Trim().ToLower() == Username.Trim().ToLower() && u.UserId != UserID).Count();
                if (total == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Repeat calls skip disposal, and the context is released only when called from Dispose().
        /// </summary>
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
    }
}
