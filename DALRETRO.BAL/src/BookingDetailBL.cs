/*
 * Forwards booking-detail operations, and the lookup lists used alongside them, to a
 * BookingDetailDL created for each instance. Each method hands its arguments unchanged to the
 * matching IBookingDetail member and returns whatever comes back. Filtering, validation and error
 * handling therefore come only from the data layer, and exceptions pass through uncaught.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class BookingDetailBL
    {
        private IBookingDetail bookingDetail;

        public BookingDetailBL()
        {
            this.bookingDetail = new BookingDetailDL();
        }

        public bool AddBookingDetail(BookingDetail _BookingDetaill)
        {
            return bookingDetail.AddBookingDetail(_BookingDetaill);
        }

        public bool UpdateBookingDetail(BookingDetail _BookingDetaill)
        {
            return bookingDetail.UpdateBookingDetail(_BookingDetaill);
        }

        public BookingDetail GetBookingDetailDetails(int BookingDetailId)
        {
            return bookingDetail.GetBookingDetailDetails(BookingDetailId);
        }

        /// <summary>
        /// Returns the same BookingList type as BookingBL.GetBookingList but adds a date range and
        /// a process id. All five arguments go through in the order given, so callers must not swap
        /// FromDate and ToDate.
        /// </summary>
        public BookingList GetBookingList(string SearchText, DateTime FromDate, DateTime ToDate, int BranchId, int ProcessId)
        {
            return bookingDetail.GetBookingList(SearchText, FromDate, ToDate, BranchId, ProcessId);
        }

        public System.Data.DataTable BookingDetailList_Download(string SearchText, int BranchId)
        {
            return bookingDetail.BookingDetailList_Download(SearchText, BranchId);
        }

        public bool DeleteBookingDetail(int BookingDetailId)
        {
            return bookingDetail.DeleteBookingDetail(BookingDetailId);
        }

        /// <summary>
        /// The Fill* and Get*Details lookups below are keyed only by a branch id or a single id.
        /// They return entity collections or single entities straight from the data layer.
        /// </summary>
        public IEnumerable<Vehicle> FillVehicleList(int BranchId)
        {
            return bookingDetail.FillVehicleList(BranchId);
        }

        public IEnumerable<Employee> FillEmployeeList(int BranchId)
        {
            return bookingDetail.FillEmployeeList(BranchId);
        }

        public IList<BookingCheckList> FillBookingCheckLists(int BranchId)
        {
            return bookingDetail.FillBookingCheckLists(BranchId);
        }

        public IList<BookingBookletDetail> FillBookingBookletDetailList(int BranchId)
        {
            return bookingDetail.FillBookingBookletDetailList(BranchId);
        }

        public Employee GetDriverDetails(int DriverId)
        {
            return bookingDetail.GetDriverDetails(DriverId);
        }

        public Vehicle GetVehicleDetails(int VehicleId)
        {
            return bookingDetail.GetVehicleDetails(VehicleId);
        }

        public IEnumerable<Booklet> FillBookletLists(int BranchId)
        {
            return bookingDetail.FillBookletLists(BranchId);
        }

        /// <summary>
        /// Unlike the other ids in this class, the booklet id here is a string, and it is forwarded
        /// as text without parsing.
        /// </summary>
        public IEnumerable<BookletDetail> FillBookletDetailLists(string BookletId)
        {
            return bookingDetail.FillBookletDetailLists(BookletId);
        }
    }
}
