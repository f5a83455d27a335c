/*
 * Declares booking data access: add, update, delete, fetch one, search a branch, and export the
 * search as a DataTable. It also gets the highest booking number and checks an employee's journey
 * and return dates. Implementers must be disposable.
 */
using System;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface IBooking : IDisposable
    {
        bool AddBooking(Booking _Booking);
        bool UpdateBooking(Booking _Booking);
        Booking GetBooking(int BookingId);
        BookingList GetBookingList(string SearchText, int BranchId);
        DataTable BookingList_Download(string SearchText, int BranchId);
        bool DeleteBooking(int BookingId);
        Booking GetBookingDetails(int BookingId);
        string GetMaxBookingNo();
        DataTable FillBookingDetails(int BookingId);
        bool ValidateBooking(int EmployeeId, DateTime JourneyDate, DateTime ReturnDate);
    }
}
