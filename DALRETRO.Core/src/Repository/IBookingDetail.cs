/*
 * Declares booking detail data access. It adds, updates, deletes and fetches one detail, and
 * searches bookings by text, date range, branch and process id. It exports a list and fills branch
 * lists of vehicles, employees, booklets and checklist items. It fetches one driver or vehicle and
 * lists a booklet's leaves.
 */
using System;
using System.Collections.Generic;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface IBookingDetail : IDisposable
    {
        bool AddBookingDetail(BookingDetail _BookingDetaill);
        bool UpdateBookingDetail(BookingDetail _BookingDetaill);
        BookingDetail GetBookingDetailDetails(int BookingDetailId);
        BookingList GetBookingList(string SearchText, DateTime FromDate, DateTime ToDate, int BranchId, int ProcessId);
        DataTable BookingDetailList_Download(string SearchText, int BranchId);
        bool DeleteBookingDetail(int BookingDetailId);
        IEnumerable<Vehicle> FillVehicleList(int BranchId);
        IEnumerable<Employee> FillEmployeeList(int BranchId);
        IList<BookingBookletDetail> FillBookingBookletDetailList(int BranchId);
        IList<BookingCheckList> FillBookingCheckLists(int BranchId);
        Employee GetDriverDetails(int DriverId);
        Vehicle GetVehicleDetails(int VehicleId);
       
        IEnumerable<Booklet> FillBookletLists(int BranchId);
        /// <summary>
        /// This method takes the booklet id as a string, while the other methods here take int ids.
        /// </summary>
        IEnumerable<BookletDetail> FillBookletDetailLists(string BookletId);
    }
}
