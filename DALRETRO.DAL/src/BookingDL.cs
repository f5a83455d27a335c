/*
 * Reads and writes bookings through an Entity Framework context that each instance creates in its
 * constructor and holds until Dispose. AddBooking inserts the booking and a notification for the
 * transport manager role in one transaction. The other methods update, delete, read one booking or
 * a branch's list, and build a booking number. Lists are exported as a DataTable by going through
 * JSON, and detail rows come from raw SQL run on the context's own connection. Most methods catch
 * exceptions and return false or null instead of throwing; the export and number methods also
 * print the message to the console.
 */
using DALRETRO.Core.Common;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;

namespace DALRETRO.DAL
{
    public class BookingDL : IBooking, IDisposable
    {
        /// <summary>
        /// Every method of the instance uses this one context, so entities it loads or adds stay
        /// tracked across calls until Dispose releases it.
        /// </summary>
        private DALRETROEntities _dbContext;
        string EmailLog = string.Empty;

        public BookingDL()
        {
            _dbContext = new DALRETROEntities();
        }

        private bool disposed = false;

        /// <summary>
        /// Inserts the booking, looks up the employee, source and destination, and then inserts the
        /// notification. Returns true only after both saves succeed; on any exception it prints the
        /// message and stack trace and returns false.
        /// </summary>
        public bool AddBooking(Booking _Booking)
        {
            try
            {
                // Both SaveChanges calls run inside this scope, so if a lookup or the notification
                // insert fails, Complete is never reached and the booking insert is rolled back
                // too.
                using (var scope = new TransactionScope())
                {
                    // Timestamps are the server's local time converted to the "Central European
                    // Standard Time" zone; if that zone id is not found on the machine, the
                    // conversion throws and the add returns false.
                    tblBooking _tblBooking = new tblBooking()
                    {
                        BookingNo = _Booking.BookingNo,
                        BookingDate = _Booking.BookingDate,
                        EmployeeId = _Booking.EmployeeId,
                        NoofPassanger = _Booking.NoofPassanger,
                        JourneyDate = _Booking.JourneyDate,
                        JourneyTime = _Booking.JourneyTime,
                        SourceId = _Booking.SourceId,
                        DestinationId = _Booking.DestinationId,
                        ReturnDate =_Booking.ReturnDate,
                        ReturnTime = _Booking.ReturnTime,
                      
                        Purpose = _Booking.Purpose,
                       
                        IsInProcess=_Booking.IsInProcess,
                        IsCompleted=_Booking.IsCompleted,
                        IsApproved=_Booking.IsApproved,
                        BranchId=_Booking.BranchId,
                        UserId = _Booking.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                    };
                    _dbContext.tblBookings.Add(_tblBooking);
                    _dbContext.SaveChanges();

                    // SingleOrDefault gives null when no row matches and throws when more than one
                    // does. A null employee, source or destination makes the following line throw,
                    // so the booking is not added when any of the three rows is missing.
                    var employee = _dbContext.tblEmployees.Where(s => s.EmployeeId == _Booking.EmployeeId).SingleOrDefault();
                    string _EmployeeName = employee.FirstName + " "+ employee.LastName;
                    var source = _dbContext.tblDestinations.Where(s => s.DestinationId == _Booking.SourceId).SingleOrDefault();
                    string _SourceName = source.DestinationName;
                    var destination = _dbContext.tblDestinations.Where(s => s.DestinationId == _Booking.DestinationId).SingleOrDefault();
                    string _DestinationName = destination.DestinationName;

                    // The message formats the booking date as dd-MM-yyyy, adds the other dates and
                    // times in their default string form, and puts each on its own line;
                    // NotificationForRoleId sends it to a role rather than to one user.
                    tblNotification _tblNotification = new tblNotification()
                    {
                        NotificationTypeId = (int)NotificationType.Notification,
                        NotificationSubject = " New Booking request by " + _EmployeeName,
                        NotificationMessage = " New Booking request raised by " + _EmployeeName + " \n on date " + _Booking.BookingDate.ToString("dd-MM-yyyy") + "\n Journey Date :" + _Booking.JourneyDate + "\n Journey Time :" + _Booking.JourneyTime + "\n Source Name :" + _Booking.SourceName + "\n Return Date :" + _Booking.ReturnDate + "\n Return Time :" + _Booking.ReturnTime + "\n Destination Name :" + _Booking.DestinationName,                    
                        NotificationForRoleId = (int)Role.TransportMgr,
                        IsRead = false,
                        GeneratorUserId = _Booking.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                    };
                    _dbContext.tblNotifications.Add(_tblNotification);
                    _dbContext.SaveChanges();

                    // If the scope is disposed without this call, both inserts are rolled back.
                    scope.Complete();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Loads the tracked row by key and copies the editable fields over it, leaving UserId and
        /// InsertedDateTime as they were. An unknown id makes Find return null, the first
        /// assignment then throws, and the catch returns false without logging anything.
        /// </summary>
        public bool UpdateBooking(Booking _Booking)
        {
            try
            {
                var _tblBooking = _dbContext.tblBookings.Find(_Booking.BookingId);
                _tblBooking.BookingId = _Booking.BookingId;
                _tblBooking.BookingNo = _Booking.BookingNo;
                _tblBooking.BookingDate = _Booking.BookingDate;
                _tblBooking.EmployeeId = _Booking.EmployeeId;
                _tblBooking.NoofPassanger = _Booking.NoofPassanger;
                _tblBooking.JourneyDate = _Booking.JourneyDate;
                _tblBooking.JourneyTime = _Booking.JourneyTime;
                _tblBooking.SourceId = _Booking.SourceId;
                _tblBooking.DestinationId = _Booking.DestinationId;
                _tblBooking.ReturnDate = _Booking.ReturnDate;
                _tblBooking.ReturnTime = _Booking.ReturnTime;
                _tblBooking.Purpose = _Booking.Purpose;
                _tblBooking.IsInProcess = _Booking.IsInProcess;
                _tblBooking.IsCompleted = _Booking.IsCompleted;
                _tblBooking.IsApproved = _Booking.IsApproved;
                _tblBooking.BranchId = _Booking.BranchId;
                _tblBooking.UpdateUserId = _Booking.UpdateUserId;
                _tblBooking.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // No transaction scope wraps this; the single save writes the one changed row.
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Copies the row into a Booking without names or audit fields; returns null when no row
        /// has this id.
        /// </summary>
        public Booking GetBooking(int BookingId)
        {
            return (from s in _dbContext.tblBookings
                    where s.BookingId == BookingId
                    select new Booking
                    {
                        BookingId = s.BookingId,
                        BookingNo = s.BookingNo,
                        BookingDate = s.BookingDate,
                        EmployeeId = s.EmployeeId,
                        NoofPassanger = s.NoofPassanger,
                        JourneyDate = s.JourneyDate,
                        JourneyTime = s.JourneyTime,
                        SourceId = s.SourceId,
                        DestinationId = s.DestinationId,
                        ReturnDate = s.ReturnDate,
                        ReturnTime = s.ReturnTime,
                        Purpose = s.Purpose,                     
                        IsInProcess = s.IsInProcess,
                        IsApproved = s.IsApproved,
                        IsCompleted = s.IsCompleted,
                        BranchId = s.BranchId,
                        UserId = s.UserId
                    }).FirstOrDefault();
        }

        /// <summary>
        /// Uses the same branch filter and search as GetBookingList but without the joins, so names
        /// are absent and the audit fields are included. The list is turned into a DataTable by way
        /// of JSON. Any failure prints the message and returns null.
        /// </summary>
        public DataTable BookingList_Download(string SearchText, int BranchId)
        {
            try
            {
                BookingList _AuditoriumList = new BookingList();
                _AuditoriumList.BookingLists = (from s in _dbContext.tblBookings
                                                where s.BranchId == BranchId &&  s.BookingNo.Contains(SearchText)
                                                select new Booking
                                                {
                                                    BookingId = s.BookingId,
                                                    BookingNo = s.BookingNo,
                                                    BookingDate = s.BookingDate,
                                                    EmployeeId = s.EmployeeId,
                                                    NoofPassanger = s.NoofPassanger,
                                                    JourneyDate = s.JourneyDate,
                                                    JourneyTime = s.JourneyTime,
                                                    SourceId = s.SourceId,
                                                    DestinationId = s.DestinationId,
                                                    ReturnDate = s.ReturnDate,
                                                    ReturnTime = s.ReturnTime,
                                                    Purpose = s.Purpose,
                                                    IsInProcess = s.IsInProcess,
                                                    IsApproved= s.IsApproved,
                                                    IsCompleted = s.IsCompleted,
                                                    BranchId = s.BranchId,
                                                    UserId = s.UserId,
                                                    InsertedDateTime = s.InsertedDateTime,
                                                    UpdateUserId = s.UpdateUserId,
                                                    UpdateDateTime = s.UpdateDateTime
                                                }).OrderBy(s => s.BookingNo).ToList();
                // Newtonsoft's DataTable converter takes the column names from the property names
                // in the serialized objects.
                var JSONString = JsonConvert.SerializeObject(_AuditoriumList.BookingLists);
                return JsonConvert.DeserializeObject<System.Data.DataTable>(JSONString);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Runs hand-written SQL on the context's connection and returns one table named "Booking"
        /// with text columns ready for display. Style 105 gives dd-mm-yyyy and style 108 gives
        /// hh:mi:ss, so 5 March 2024 at 14:30 shows as 05-03-2024 and 14:30:00.
        /// </summary>
        public DataTable FillBookingDetails(int BookingId)
        {
            string sql = string.Empty;

            // The inner join to tblEmployee gives an empty table for a booking with no matching
            // employee. The left joins keep the row and leave the department, type, source or
            // destination names null. The id is bound as a parameter, not written into the text.
            sql = @"SELECT CONCAT(te.FirstName,' ',te.LastName) As EmployeeName,te.EmployeeCode AS EmployeeNo,te.RFID,tet.EmployeeTypeName As EmployeeType,td.DepartmentName,
                     te.MobileNo,te.EmailId,CONVERT(varchar(10), tb.BookingDate, 105) As BookingDate, tb.BookingNo,tde.DestinationName As SourceName,
                     CONVERT(varchar(10), tb.JourneyDate, 105) As JourneyDate, CONVERT(varchar(10), tb.JourneyTime, 108) As JourneyTime,
                     tde1.DestinationName As DestinationName,CONVERT(varchar(10), tb.ReturnDate, 105) As ReturnDate, CONVERT(varchar(10), tb.ReturnTime, 108) As ReturnTime, tb.NoofPassanger As NoofPassanger,tb.Purpose
                     FROM tblBooking tb
                     JOIN tblEmployee te ON tb.EmployeeId = te.EmployeeId
                     LEFT JOIN tblDepartment td on te.DepartmentId = td.DepartmentId
                     LEFT JOIN tblEmployeeType tet on te.EmployeeTypeId = tet.EmployeeTypeId
                     LEFT JOIN tblDestination tde ON tb.SourceId = tde.DestinationId
                     LEFT JOIN tblDestination tde1 ON tb.DestinationId = tde1.DestinationId 
                     WHERE tb.BookingId=@BookingId";
            DbCommand cmd = _dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandType = CommandType.Text;
            DbParameter bookingIdParam = cmd.CreateParameter();
            bookingIdParam.ParameterName = "@BookingId";
            bookingIdParam.Value = BookingId;
            cmd.Parameters.Add(bookingIdParam);
            // An open connection is closed and opened again, so the reader always starts on a
            // freshly opened connection.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();

            DbDataReader reader = cmd.ExecuteReader();
            DataTable data = new DataTable("Booking");
            // Load reads every row of the reader into the table and names the columns after the
            // SQL aliases.
            data.Load(reader);
            return data;
        }

        /// <summary>
        /// Builds a number as "CB", then today's Central European date, then the highest booking
        /// id plus one, padded to five digits. For example, with 41 as the highest id on 5 March 2024
        /// the result is CB2024030500042.
        /// </summary>
        public string GetMaxBookingNo()
        {
            try
            {
                // The highest id covers all rows in all branches and does not drop after a delete;
                // two calls at the same moment can still return the same number.
                Int64 NoCount = (_dbContext.tblBookings.Max(s => (Int64?)s.BookingId) ?? 0) + 1;
                string Prefix = "CB" + TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time").ToString("yyyyMMdd");
                // The "00000" format pads with leading zeros up to five digits; a next id of
                // 100000 or more prints all of its digits, so the number gets longer.
                return Prefix + Convert.ToInt64(NoCount).ToString("00000");
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing time zone id, is printed, and null is returned
                // instead of a number.
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// For an unknown id, Find returns null and Remove then throws, which the catch turns into
        /// false; the delete is a single save with no transaction scope.
        /// </summary>
        public bool DeleteBooking(int BookingId)
        {
            try
            {
                var _tblBooking = _dbContext.tblBookings.Find(BookingId);
                //  Delete from database
                _dbContext.tblBookings.Remove(_tblBooking);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

         

        /// <summary>
        /// Returns true when the employee already has at least one booking lying wholly inside the
        /// given span: journey on or after JourneyDate and return on or before ReturnDate. For a
        /// span of 1 to 10 March, a booking from 3 to 5 March counts, but one from 28 February to 5
        /// March does not.
        /// </summary>
        public bool ValidateBooking(int EmployeeId, DateTime JourneyDate, DateTime ReturnDate)
        {
            // If either bound is the default DateTime, no query runs and the result is false.
            if(JourneyDate != DateTime.MinValue && ReturnDate != DateTime.MinValue)
            {
                // Only ids are selected; ToList gives an empty list, not null, when nothing
                // matches, so the count decides the result.
                var _Bookings = _dbContext.tblBookings.Where(tb => tb.EmployeeId == EmployeeId && tb.JourneyDate >= JourneyDate && tb.ReturnDate<=  ReturnDate).Select(tb => new { tb.BookingId }).ToList();
                if (_Bookings != null)
                {
                    if (_Bookings.Count > 0)
                        return true;
                    else
                        return false;
                }
                else
                    return false;                
            }
            else
                return false;
        }
        /// <summary>
        /// Returns the booking with the names of the employee, the source and the destination, or
        /// null when no booking has this id.
        /// </summary>
        public Booking GetBookingDetails(int BookingId)
        {
            // Because of the inner joins, a booking whose employee, source or destination row is
            // missing also gives null. EmployeeName is the first and last name joined by one
            // space.
            return (from s in _dbContext.tblBookings
                    join e in _dbContext.tblEmployees on s.EmployeeId equals e.EmployeeId
                    join src in _dbContext.tblDestinations on s.SourceId equals src.DestinationId
                    join dst in _dbContext.tblDestinations on s.DestinationId equals dst.DestinationId
                    where s.BookingId == BookingId
                    select new Booking
                    {
                        BookingId = s.BookingId,
                        BookingNo = s.BookingNo,
                        BookingDate = s.BookingDate,
                        EmployeeId = s.EmployeeId,
                        NoofPassanger = s.NoofPassanger,
                        JourneyDate = s.JourneyDate,
                        JourneyTime = s.JourneyTime,
                        SourceId = s.SourceId,
                        DestinationId = s.DestinationId,
                        ReturnDate = s.ReturnDate,
                        ReturnTime = s.ReturnTime,
                        Purpose = s.Purpose,
                        IsInProcess = s.IsInProcess,
                        IsApproved = s.IsApproved,
                        IsCompleted = s.IsCompleted,
                        BranchId = s.BranchId,
                        UserId = s.UserId,
                        EmployeeName = e.FirstName + " " + e.LastName,
                        SourceName = src.DestinationName,
                        DestinationName = dst.DestinationName
                    }).FirstOrDefault();
        }

        /// <summary>
        /// Lists the bookings of one branch whose number contains the search text, with the names
        /// of the employee, the source and the destination, sorted by booking number.
        /// </summary>
        public BookingList GetBookingList(string SearchText, int BranchId)
        {
            BookingList _BookingList = new BookingList();
            // The inner joins leave out any booking whose employee, source or destination row is
            // missing; the whole list is loaded before it is returned.
            _BookingList.BookingLists = (from s in _dbContext.tblBookings
                                         join e in _dbContext.tblEmployees on s.EmployeeId equals e.EmployeeId
                                         join src in _dbContext.tblDestinations on s.SourceId equals src.DestinationId
                                         join dst in _dbContext.tblDestinations on s.DestinationId equals dst.DestinationId
                                         where s.BranchId == BranchId && s.BookingNo.Contains(SearchText)
                                         select new Booking
                                         {
                                             BookingId = s.BookingId,
                                             BookingNo = s.BookingNo,
                                             BookingDate = s.BookingDate,
                                             EmployeeId = s.EmployeeId,
                                             NoofPassanger = s.NoofPassanger,
                                             JourneyDate = s.JourneyDate,
                                             JourneyTime = s.JourneyTime,
                                             SourceId = s.SourceId,
                                             DestinationId = s.DestinationId,
                                             ReturnDate = s.ReturnDate,
                                             ReturnTime = s.ReturnTime,
                                             Purpose = s.Purpose,
                                             IsInProcess = s.IsInProcess,
                                             IsApproved = s.IsApproved,
                                             IsCompleted = s.IsCompleted,
                                             BranchId = s.BranchId,
                                             UserId = s.UserId,
                                             EmployeeName = e.FirstName + " " + e.LastName,
                                             SourceName = src.DestinationName,
                                             DestinationName = dst.DestinationName
                                         }).OrderBy(s => s.BookingNo).ToList();
            return _BookingList;
        }
        /// <summary>
        /// The context is disposed only when disposing is true, and the flag stops a second call
        /// from disposing it again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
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
            // Tells the runtime that no finalizer work is left for this object.
            GC.SuppressFinalize(this);
        }

    }
}
