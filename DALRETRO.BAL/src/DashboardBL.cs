/*
 * Supplies dashboard figures, booking statistics, background images and per-user details by
 * forwarding each call to a DashboardDL created in the constructor. Each IDashboard result is
 * returned unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class DashboardBL
    {
        private IDashboard dashboard;
        private INotification notification;

        public DashboardBL()
        {
            this.dashboard = new DashboardDL();
            this.notification = new NotificationDL();
        }

        public Dashboard DashboardDetails(int BranchId)
        {
            return dashboard.DashboardDetails(BranchId);
        }

        public IList<BookingStatistics> DashboardStatistics(int BranchId)
        {
            return dashboard.DashboardStatistics(BranchId);
        }

        /// <summary>
        /// Returns the data layer's string as given; a null or empty result is not replaced here.
        /// </summary>
        public string GetBackgroundImage(int UserId)
        {
            return dashboard.GetBackgroundImage(UserId);
        }

        /// <summary>
        /// Both the employee id and the user id are forwarded; neither is checked or defaulted
        /// here.
        /// </summary>
        public UserDetail GetUserDetails(int EmployeeId, int UserId)
        {
            return dashboard.GetUserDetails(EmployeeId, UserId);
        }
    }
}
