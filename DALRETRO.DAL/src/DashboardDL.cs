using Newtonsoft.Json;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using DALRETRO.DAL.Entity;
using System.Data.Common;

namespace DALRETRO.DAL
{
    /// <summary>
    /// class for Dashboard services.
    /// </summary>
    public class DashboardDL:IDashboard, IDisposable
    {
        #region Variables

        /// <summary>
        /// DB context
        /// </summary>
        private DALRETROEntities _dbContext;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardDL"/> class.
        /// </summary>
        public DashboardDL()
        {
            // Each instance owns its own context, which is released when it is disposed.
            _dbContext = new DALRETROEntities();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Method for Dashboard details.
        /// </summary>
        /// <param name="BranchId">request parameter</param>
        /// <returns>returns the Dashboard Details.</returns>
        public Dashboard DashboardDetails(int BranchId)
        {
            try
            {
                Dashboard dashboard = new Dashboard();
                // All bookings are counted from tblBookingDetails, while the request count uses
                // tblBookings, so the two figures can come from different rows.
                dashboard.AllBookings = _dbContext.tblBookingDetails.Where(s => s.BranchId == BranchId).Count();
                // Only bookings still marked in process count as new requests.
                dashboard.NewRequest = _dbContext.tblBookings.Where(s => s.IsInProcess == true && s.BranchId == BranchId).Count();
                dashboard.AllVehicle = _dbContext.tblVehicles.Where(s => s.BranchId == BranchId).Count();
                return dashboard;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Method for Dashboard statistics.
        /// </summary>
        /// <param name="BranchId">request parameter</param>
        /// <returns>returns the Dashboard statistics.</returns>
        public IList<BookingStatistics> DashboardStatistics(int BranchId)
        {
            try
            {
                // The statuses are always added in the same order: New Requests, Approved,
                // Rejected, Completed.
                IList<BookingStatistics> Bg = new List<BookingStatistics>();
                BookingStatistics bg = new BookingStatistics();
                bg.Status = "New Requests";
                bg.Count = _dbContext.tblBookings.Where(s => s.IsInProcess == true && s.BranchId == BranchId).Count();
                Bg.Add(bg);

                bg = new BookingStatistics();
                bg.Status = "Approved";
                bg.Count = _dbContext.tblBookings.Where(s => s.IsApproved == true && s.BranchId == BranchId).Count();
                Bg.Add(bg);

                bg = new BookingStatistics();
                bg.Status = "Rejected";
                // Only handled bookings that were not approved count as rejected; a new request,
                // still in process, is not counted here.
                bg.Count = _dbContext.tblBookings.Where(s => s.IsApproved != true && s.IsInProcess != true && s.BranchId == BranchId).Count();
                Bg.Add(bg);

                bg = new BookingStatistics();
                bg.Status = "Completed";
                // Categories can overlap, so the four counts need not add up to the branch total.
                bg.Count = _dbContext.tblBookings.Where(s => s.IsCompleted == true && s.BranchId == BranchId).Count();
                Bg.Add(bg);

                return Bg;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Method for Background Image.
        /// </summary>
        /// <param name="UserId">user id parameter</param>
        /// <returns>Returns the user's background image, or the default one</returns>
        public string GetBackgroundImage(int UserId)
        {
            try
            {
                string img = string.Empty;
                // SingleOrDefault throws when a user has more than one theme row, and the method
                // then returns null.
                var backgound = _dbContext.tblPersonaliseandThemes.Where(s => s.UserId == UserId).SingleOrDefault();
                if(backgound != null)
                {
                    img = backgound.BackgroundImage;
                }
                else
                {
                    // A user without a theme row gets "button-bg".
                    img = "button-bg";
                }
                return img;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Method for get user details.
        /// </summary>
        /// <returns>Returns the user Details</returns>
        public UserDetail GetUserDetails(int EmployeeId,int UserId)
        {
            try
            {
                UserDetail UserDetails = new UserDetail();
                // A missing employee gives null, and the name line below throws, so the method
                // returns null.
                var user = _dbContext.tblEmployees.Where(s => s.EmployeeId == EmployeeId).SingleOrDefault();

                // The highest UserActivityId is taken as the latest activity; with no activity the
                // list is empty and the index below throws.
                var LstActivity = _dbContext.tblUserActivities.Where(tu => tu.UserId == UserId).OrderByDescending(tu => tu.UserActivityId)
                    .Select(tu => new { tu.InsertedDateTime }).Take(1).ToList();
                UserDetails.Username = user.FirstName + " " + user.LastName;
                // A 12-hour clock with AM/PM, for example 05-03-2021 02:07:09 PM.
                UserDetails.LastLoginDateTime = LstActivity[0].InsertedDateTime.ToString("dd-MM-yyyy hh:mm:ss tt");
                return UserDetails;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        #endregion

        #region IDisposable Support
        // To detect redundant calls to Dispose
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
            disposed = true;
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
