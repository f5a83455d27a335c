/*
 * Declares a disposable read contract. Dashboard figures are keyed by branch, while the background
 * image string and user details are looked up per user.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Collections.Generic;
    public interface IDashboard : IDisposable
    {
        Dashboard DashboardDetails(int BranchId);
        IList<BookingStatistics> DashboardStatistics(int BranchId);
        string GetBackgroundImage(int UserId);
        /// <summary>
        /// Both arguments are int, so swapping employee and user ids still compiles.
        /// </summary>
        UserDetail GetUserDetails(int EmployeeId, int UserId);
    }
}
