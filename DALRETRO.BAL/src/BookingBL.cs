/*
 * Wraps the booking data layer in business-layer methods that callers use instead of touching it
 * directly. The constructor creates one BookingDL per BookingBL instance and stores it as
 * IBooking. Every public method passes its arguments straight to the IBooking member of the same
 * name and returns that result unchanged. Nothing here validates, caches or catches, so exceptions
 * from the data layer reach the caller.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System;

namespace DALRETRO.BAL
{
    public class BookingBL
    {
        /// <summary>
        /// Typed as the interface so each method depends only on IBooking. It is set once in the
        /// constructor and never reassigned.
        /// </summary>
        private IBooking booking;

        public BookingBL()
        {
            this.booking = new BookingDL();
        }

        public bool AddBooking(Booking _Booking)
        {
            return booking.AddBooking(_Booking);
        }

        public bool UpdateBooking(Booking _Booking)
        {
            return booking.UpdateBooking(_Booking);
        }

        public Booking GetBooking(int BookingId)
        {
            return booking.GetBooking(BookingId);
        }

        public BookingList GetBookingList(string SearchText, int BranchId)
        {
            return booking.GetBookingList(SearchText, BranchId);
        }

        public System.Data.DataTable BookingList_Download(string SearchText, int BranchId)
        {
            return booking.BookingList_Download(SearchText, BranchId);
        }

        public bool DeleteBooking(int BookingId)
        {
            return booking.DeleteBooking(BookingId);
        }

        public Booking GetBookingDetails(int BookingId)
        {
            return booking.GetBookingDetails(BookingId);
        }

        public string GetMaxBookingNo()
        {
            return booking.GetMaxBookingNo();
        }

        public System.Data.DataTable FillBookingDetails(int BookingId)
        {
            return booking.FillBookingDetails(BookingId);
        }

        public bool ValidateBooking(int EmployeeId, DateTime JourneyDate, DateTime ReturnDate)
        {
            return booking.ValidateBooking(EmployeeId, JourneyDate, ReturnDate);
        }
    }
}
