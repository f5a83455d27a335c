/*
 * Records the approval or rejection of a vehicle booking, changes or deletes that record, and
 * supplies the lookup lists and details the approval form needs. The write methods run inside a
 * TransactionScope and call SaveChanges after each step, so their rows are kept only if the scope
 * reaches Complete; any exception makes them return false instead. Adding a detail also updates
 * the parent booking's flags, adds booklet-leaf and checklist rows when approved, and writes a
 * notification. Every method uses the one DALRETROEntities context made in the constructor, which
 * Dispose releases. Reads project entity rows into the core model types.
 */
using System;
using System.Data;
using System.Transactions;

using System.Collections.Generic;
using System.Linq;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;

namespace DALRETRO.DAL
{
    /// <summary>
    /// Implements IBookingDetail over the entity model; one instance holds one context, so it
    /// should be disposed after use.
    /// </summary>
    public class BookingDetailDL : IBookingDetail, IDisposable
    {
        /// <summary>
        /// Shared by every method and owned by this instance; Dispose(bool) releases it.
        /// </summary>
        private DALRETROEntities _dbContext;
        /// <summary>
        /// Set by Dispose(bool) so that later calls do not dispose the context again.
        /// </summary>
        private bool disposed = false;

        public BookingDetailDL()
        {
            _dbContext = new DALRETROEntities();
        }

        /// <summary>
        /// Saves the detail row, then marks the parent booking as handled (IsInProcess false) and
        /// copies the approval onto it. An approved detail then gets its booklet leaves, its
        /// checklist rows and an "approved" notification; any other detail gets only a "rejected"
        /// notification. Returns true once the scope completes. Any exception returns false, and
        /// because Complete was not reached, every save made here is undone when the scope is
        /// disposed.
        /// </summary>
        public bool AddBookingDetail(BookingDetail _BookingDetaill)
        {
            try
            {
                using (var scope = new TransactionScope())
                {
                    // Both timestamps take the server's local clock and convert it to Central
                    // European Standard Time. Every timestamp
                    // written by this class follows the same rule, so stored times stay
                    // comparable.
                    var bookingDetail = new tblBookingDetail()
                    {
                        BookingId = _BookingDetaill.BookingId,
                        DetailDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                        VehicleId = _BookingDetaill.VehicleId,
                        IsSelfDriver = _BookingDetaill.IsSelfDriver,
                        DriverId = _BookingDetaill.DriverId,
                        StartReading = _BookingDetaill.StartReading,
                        IsApproved = _BookingDetaill.IsApproved,
                        BranchId = _BookingDetaill.BranchId,
                        UserId = _BookingDetaill.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                    };
                    _dbContext.tblBookingDetails.Add(bookingDetail);
                    // This save must come before the booklet and checklist rows are built, because
                    // they read bookingDetail.BookingDetailId, which Entity Framework fills in
                    // from the database on save.
                    _dbContext.SaveChanges();
                    // SingleOrDefault gives null when no booking has this id and throws when there
                    // are several; either way the catch returns false and the scope rolls back.
                    var updateBooking = _dbContext.tblBookings.Where(s => s.BookingId == bookingDetail.BookingId).SingleOrDefault();
                    // Clearing IsInProcess is what lets GetBookingList tell handled bookings
                    // apart: status 3 means neither in process nor approved, which is how a
                    // rejection set here appears.
                    updateBooking.IsInProcess = false;
                    updateBooking.IsApproved = bookingDetail.IsApproved;
                    _dbContext.SaveChanges();

                    //------Fill Notification-------------------
                    var bookingEntry = _dbContext.tblBookings.Where(s => s.BookingId == _BookingDetaill.BookingId).SingleOrDefault();
                    // The employee's first and last name, joined by a space, open the notification
                    // subject. A missing employee or destination row throws, and the whole add is
                    // rolled back.
                    var employeeEntry = _dbContext.tblEmployees.Where(s => s.EmployeeId == bookingEntry.EmployeeId).SingleOrDefault();
                    var personName = employeeEntry.FirstName + ' ' + employeeEntry.LastName;
                    var SourceLocation = _dbContext.tblDestinations.Where(s => s.DestinationId == bookingEntry.SourceId).SingleOrDefault();
                    var SourceLocationName = SourceLocation.DestinationName;
                    var DestinationLocation = _dbContext.tblDestinations.Where(s => s.DestinationId == bookingEntry.DestinationId).SingleOrDefault();
                    var DestinationLocationName = DestinationLocation.DestinationName;

                    // Only a true approval takes this branch; every other value takes the
                    // rejection branch.
                    if (bookingDetail.IsApproved == true)
                    {

                        //------Fill Booking Booklet Details-------------------
                        var blID = bookingDetail.BookingDetailId;

                        foreach (BookingBookletDetail item in _BookingDetaill.BookingBookletDetailLists)
                        {
                            // The booklet is found by leaf number alone, so a leaf number must
                            // match exactly one booklet-detail row; no match or several matches
                            // end in the catch and a rollback.
                            var BookletEntry = _dbContext.tblBookletDetails.Where(s => s.BookletLeafNo == item.BookletLeafNo).SingleOrDefault();
                            // The leaf is saved as allotted but not used. The availability queries
                            // exclude a leaf only when a booking row has it both used and
                            // allotted, so a leaf saved here still shows as available until
                            // something marks it used.
                            var bookingBookingDetail = new tblBookingBookletDetail()
                            {
                                BookingDetailId = blID,
                                BookingId = _BookingDetaill.BookingId,
                                BookletId = BookletEntry.BookletId,
                                BookletLeafNo = item.BookletLeafNo,
                                IsAlloted = item.IsAlloted,
                                IsUsed = false
                            };
                            _dbContext.tblBookingBookletDetails.Add(bookingBookingDetail);
                            _dbContext.SaveChanges();

                        }

                        //------Fill CheckList Details-------------------
                        foreach (BookingCheckList item in _BookingDetaill.BookingCheckLists)
                        {
                            // The return-time flag starts as a copy of the outgoing state, so an
                            // unchanged item reads the same on both checks.
                            var bookingcheckListItem = new tblBookingCheckList()
                            {
                                BookingDetailId = blID,
                                BookingId = _BookingDetaill.BookingId,
                                CheckListItemId = item.CheckListItemId,
                                IsProper = item.IsProper,
                                IsProperInReturn = item.IsProper,
                                UserId = _BookingDetaill.UserId,
                                InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                            };
                            _dbContext.tblBookingCheckLists.Add(bookingcheckListItem);
                            _dbContext.SaveChanges();
                        }

                        // Formats the booking date as two-digit day, two-digit month and
                        // four-digit year joined by hyphens; only this string goes into the
                        // message.
                        var bookDate = bookingEntry.BookingDate.ToString("dd-MM-yyyy");
                        var JourneyDateTime = bookingEntry.JourneyDate.ToString("dd-MM-yyyy") + ' ' + bookingEntry.JourneyTime.ToString("HH:mm:ss tt");
                        var ReturnDateTime = bookingEntry.ReturnDate.ToString("dd-MM-yyyy") + ' ' + bookingEntry.ReturnTime.ToString("HH:mm:ss tt");

                        // The notification is sent for the role given by the caller.
                        // GeneratorUserId is taken from the booking's own user, not from the user
                        // approving it.
                        var tblNote = new tblNotification()
                        {
                            NotificationTypeId = _BookingDetaill.NotificationTypeId,
                            NotificationForRoleId = _BookingDetaill.NotificationForRoleId,
                            NotificationSubject = personName + " your booking request by has been approved",
                            NotificationMessage = " Booking request approved on date " + bookDate,
                            IsRead = false,
                            GeneratorUserId = bookingEntry.UserId,
                            InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                        };
                        _dbContext.tblNotifications.Add(tblNote);
                        _dbContext.SaveChanges();
                    }
                    else
                    {
                        var bookDate = bookingEntry.BookingDate.ToString("dd-MM-yyyy");
                        var JourneyDateTime = bookingEntry.JourneyDate.ToString("dd-MM-yyyy") + ' ' + bookingEntry.JourneyTime.ToString("HH:mm:ss tt");
                        var ReturnDateTime = bookingEntry.ReturnDate.ToString("dd-MM-yyyy") + ' ' + bookingEntry.ReturnTime.ToString("HH:mm:ss tt");

                        var tblNote = new tblNotification()
                        {
                            NotificationTypeId = _BookingDetaill.NotificationTypeId,
                            NotificationForRoleId = _BookingDetaill.NotificationForRoleId,
                            NotificationSubject = personName + " your booking request by has been rejected",
                            NotificationMessage = " Booking request rejected on date " + bookDate,
                            IsRead = false,
                            GeneratorUserId = bookingEntry.UserId,
                            InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                        };
                        _dbContext.tblNotifications.Add(tblNote);
                        _dbContext.SaveChanges();
                    }
                    // Marks the transaction to commit when the scope is disposed; any return
                    // before this point leaves all the saves above uncommitted.
                    scope.Complete();
                    return true;
                }
            }
            catch (Exception e)
            {
                // The exception is discarded, so the caller only sees false.
                return false;
            }
        }

        /// <summary>
        /// Loads the detail by id and overwrites its fields, then replaces all of its checklist and
        /// booklet rows with the lists given. The parent booking's flags are not changed and no
        /// notification is written. An unknown id makes Find return null, and the first assignment
        /// throws, so the method returns false with nothing kept.
        /// </summary>
        public bool UpdateBookingDetail(BookingDetail _BookingDetaill)
        {
            try
            {
                using (var scope = new TransactionScope())
                {
                    var bookingDetail = _dbContext.tblBookingDetails.Find(_BookingDetaill.BookingDetailId);
                    // Assigns the key the row was found by, so its value does not change.
                    bookingDetail.BookingDetailId = _BookingDetaill.BookingDetailId;
                    bookingDetail.BookingId = _BookingDetaill.BookingId;
                    bookingDetail.VehicleId = _BookingDetaill.VehicleId;
                    bookingDetail.IsSelfDriver = _BookingDetaill.IsSelfDriver;
                    bookingDetail.DriverId = _BookingDetaill.DriverId;
                    bookingDetail.StartReading = _BookingDetaill.StartReading;
                    bookingDetail.IsApproved = _BookingDetaill.IsApproved;
                    bookingDetail.BranchId = _BookingDetaill.BranchId;
                    bookingDetail.UpdateUserId = _BookingDetaill.UpdateUserId;
                    // Only the update stamp is set; the inserted user and time of the detail row
                    // are kept.
                    bookingDetail.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");

                    _dbContext.SaveChanges();

                    //--------Remove Checklist Item from DB-------------------
                    var checkListItems = _dbContext.tblBookingCheckLists.Where(s => s.BookingDetailId == _BookingDetaill.BookingDetailId).ToList();
                    foreach (var item in checkListItems)
                    {
                        _dbContext.tblBookingCheckLists.Remove(item);
                        _dbContext.SaveChanges();
                    }

                    //------Fill CheckList Details-------------------
                    foreach (BookingCheckList item in _BookingDetaill.BookingCheckLists)
                    {
                        // Re-created rows take this call's UserId and time as their insert stamp,
                        // so the original insert time of each checklist row is not kept. Remark is
                        // copied here, and IsProperInReturn is not set.
                        var bookingcheckListItem = new tblBookingCheckList()
                        {
                            BookingDetailId = _BookingDetaill.BookingDetailId,
                            BookingId = _BookingDetaill.BookingId,
                            CheckListItemId = item.CheckListItemId,
                            IsProper = item.IsProper,
                            Remark = item.Remark,
                            UserId = _BookingDetaill.UserId,
                            InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                        };
                        _dbContext.tblBookingCheckLists.Add(bookingcheckListItem);
                        _dbContext.SaveChanges();
                    }

                    //--------Remove Booklet Item from DB-------------------
                    var BookingBookLetItems = _dbContext.tblBookingBookletDetails.Where(s => s.BookingDetailId == _BookingDetaill.BookingDetailId).ToList();
                    foreach (var item in BookingBookLetItems)
                    {
                        _dbContext.tblBookingBookletDetails.Remove(item);
                        _dbContext.SaveChanges();
                    }


                    //------Fill Booking Booklet Details-------------------
                    foreach (BookingBookletDetail item in _BookingDetaill.BookingBookletDetailLists)
                    {
                        // BookletId comes straight from the input item rather than from a lookup
                        // by leaf number as in AddBookingDetail. No IsUsed value from the removed
                        // rows is carried over.
                        var bookingBookingDetail = new tblBookingBookletDetail()
                        {
                            BookingDetailId = _BookingDetaill.BookingDetailId,
                            BookingId = _BookingDetaill.BookingId,
                            BookletId = item.BookletId,
                            BookletLeafNo = item.BookletLeafNo,
                            IsAlloted = item.IsAlloted,
                        };
                        _dbContext.tblBookingBookletDetails.Add(bookingBookingDetail);
                        _dbContext.SaveChanges();

                    }
                    // Commits both replacements and the field update together; without it all of
                    // them roll back.
                    scope.Complete();
                    return true;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs three queries: the checklist rows, the booklet rows, then the detail row.
        /// AsEnumerable moves the last projection into memory, because LINQ to Entities cannot
        /// place the two lists already loaded into a query it sends to the database. Returns null
        /// when no detail has this id. The result does not carry BookingDetailId or DetailDate.
        /// </summary>
        public BookingDetail GetBookingDetailDetails(int BookingDetailId)
        {
            var bookingCheckListItem = new BookingCheckListItemsList();
            bookingCheckListItem.BookingCheckListItemLists = _dbContext.tblBookingCheckLists.Where(s => s.BookingDetailId == BookingDetailId).
                Select(s => new BookingCheckList
                {
                    BookingDetailId = s.BookingDetailId,
                    BookingId = s.BookingId,
                    CheckListItemId = s.CheckListItemId,
                    IsProper = s.IsProper,
                    Remark = s.Remark,
                }).ToList();

            var bookingBookletDetailList = new BookingBookletDetailList();
            bookingBookletDetailList.BookingBookletDetailLists = _dbContext.tblBookingBookletDetails.Where(s => s.BookingDetailId == BookingDetailId).
                Select(s => new BookingBookletDetail
                {
                    BookingDetailId = s.BookingDetailId,
                    BookingId = s.BookingId,
                    BookletId = s.BookletId,
                    BookletLeafNo = s.BookletLeafNo,
                    IsAlloted = s.IsAlloted,
                }).ToList();

            return _dbContext.tblBookingDetails.Where(s => s.BookingDetailId == BookingDetailId).AsEnumerable().
                Select(s => new BookingDetail
                {
                    BookingId = s.BookingId,
                    VehicleId = s.VehicleId,
                    IsSelfDriver = s.IsSelfDriver,
                    DriverId = s.DriverId,
                    StartReading = s.StartReading,
                    IsApproved = s.IsApproved,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    BookingCheckLists = bookingCheckListItem.BookingCheckListItemLists,
                    BookingBookletDetailLists = bookingBookletDetailList.BookingBookletDetailLists,
                }).FirstOrDefault();
        }

        #region Download List
        /// <summary>
        /// Loads every detail of the branch in id order and turns the list into a DataTable. It
        /// does this by serializing the list to JSON with Json.NET and reading that JSON back as a
        /// DataTable, which gives one column per model property. On any exception it writes the
        /// message to the console and returns null, so callers must handle a null table.
        /// </summary>
        public DataTable BookingDetailList_Download(string SearchText, int BranchId)
        {
            try
            {
                var bookingDetailsList = new BookingDetailList();
                bookingDetailsList.BookingDetailLists = _dbContext.tblBookingDetails.Where(s => s.BranchId == BranchId).
                    Select(s => new BookingDetail
                    {
                        BookingDetailId = s.BookingDetailId,
                        BookingId = s.BookingId,
                        DetailDate = s.DetailDate,
                        VehicleId = s.VehicleId,
                        IsSelfDriver = s.IsSelfDriver,
                        DriverId = s.DriverId,
                        IsApproved = s.IsApproved,
                        StartReading = s.StartReading,
                        BranchId = s.BranchId,
                        UserId = s.UserId,
                        InsertedDateTime = s.InsertedDateTime,
                        UpdateUserId = s.UpdateUserId,
                        UpdateDateTime = s.UpdateDateTime
                    }
                ).OrderBy(s => s.BookingDetailId).ToList();

                string json = JsonConvert.SerializeObject(bookingDetailsList.BookingDetailLists);

                DataTable bookingDetailsListTable = JsonConvert.DeserializeObject<DataTable>(json);

                return bookingDetailsListTable;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        #endregion
        /// <summary>
        /// Removes the checklist rows and the booklet rows before the detail row, all in one
        /// transaction. The parent booking's flags stay as they were. An unknown id gives null from
        /// Find, Remove throws, and the method returns false with nothing deleted.
        /// </summary>
        public bool DeleteBookingDetail(int BookingDetailId)
        {
            try
            {
                using (var scope = new TransactionScope())
                {
                    var checkListItems = _dbContext.tblBookingCheckLists.Where(s => s.BookingDetailId == BookingDetailId).ToList();
                    foreach (var item in checkListItems)
                    {
                        _dbContext.tblBookingCheckLists.Remove(item);
                        _dbContext.SaveChanges();
                    }

                    var BookingBookLetItems = _dbContext.tblBookingBookletDetails.Where(s => s.BookingDetailId == BookingDetailId).ToList();
                    foreach (var item in BookingBookLetItems)
                    {
                        _dbContext.tblBookingBookletDetails.Remove(item);
                        _dbContext.SaveChanges();
                    }
                    var bookingDetail = _dbContext.tblBookingDetails.Find(BookingDetailId);
                    _dbContext.tblBookingDetails.Remove(bookingDetail);
                    _dbContext.SaveChanges();
                    scope.Complete();
                    return true;
                }

            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the active vehicles of the branch by vehicle number, filling only the id and the
        /// number.
        /// </summary>
        public IEnumerable<Vehicle> FillVehicleList(int BranchId)
        {
            return _dbContext.tblVehicles.Where(s => s.BranchId == BranchId && s.IsActive).Select(s => new Vehicle
            {
                VehicleId = s.VehicleId,
                VehicleNo = s.VehicleNo,


            }).OrderBy(s => s.VehicleNo).ToList();
        }

        /// <summary>
        /// Builds a blank checklist from the branch's active checklist items rather than from any
        /// booking. Every item starts as proper, sorted by name.
        /// </summary>
        public IList<BookingCheckList> FillBookingCheckLists(int BranchId)
        {
            //----------Fill checkList-----------
            var bookingCheckListItem = new BookingCheckListItemsList();
            bookingCheckListItem.BookingCheckListItemLists = _dbContext.tblCheckListItems.Where(b => b.BranchId == BranchId && b.IsActive)
                .Select(b => new BookingCheckList
                {
                    CheckListItemId = b.CheckItemId,
                    CheckListItemName = b.CheckListItemName,
                    IsProper = true
                })
                .OrderBy(s => s.CheckListItemName).ToList();
            // The wrapper object is used only to hold the list that is returned.
            return bookingCheckListItem.BookingCheckListItemLists;
        }

        /// <summary>
        /// Lists the active booklets of the branch by booklet number, with id and number only.
        /// </summary>
        public IEnumerable<Booklet> FillBookletLists(int BranchId)
        {
            return _dbContext.tblBooklets.Where(b => b.BranchId == BranchId && b.IsActive).
                Select(b => new Booklet
                {
                    BookletId = b.BookletId,
                    BookletNo = b.BookletNo
                }).OrderBy(s => s.BookletNo).ToList();
        }
        /// <summary>
        /// BookletId holds comma-separated ids. Each part is trimmed and kept only if it parses as
        /// an int, so " 3, x,7" becomes "3,7". The method is an iterator, so nothing runs until the
        /// caller enumerates the result, and each new enumeration runs the query again.
        /// </summary>
        public IEnumerable<BookletDetail> FillBookletDetailLists(string BookletId)
        {
            var safeBookletIds = string.Join(",", (BookletId ?? string.Empty).Split(',')
                .Select(x => x.Trim())
                .Where(x => { int n; return int.TryParse(x, out n); }));

            string sSQL = string.Empty;
            // The same availability rule as FillBookingBookletDetailList: the leaf is unused in
            // its booklet, and its number is not on any booking row that is both used and
            // allotted.
            sSQL = @"SELECT tbd.BookletDetailId,tbd.BookletLeafNo
                     FROM tblBookletDetail tbd
                     WHERE tbd.BookletId IN (" + safeBookletIds + ") AND tbd.IsUsed = 0 \r\n                     AND tbd.BookletLeafNo NOT IN(SELECT tbbd.BookletLeafNo FROM tblBookingBookletDetail tbbd WHERE tbbd.IsUsed = 1 AND tbbd.IsAlloted = 1)";

            // The command goes through the context's own database connection rather than through
            // Entity Framework's query pipeline.
            var cmd = _dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = sSQL;
            cmd.CommandType = System.Data.CommandType.Text;
            // Whatever state the connection is in, the command runs on a connection that has just
            // been opened.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();
            var reader = cmd.ExecuteReader();
            // The reader is loaded fully into the table, so all rows are read before the first one
            // is yielded.
            DataTable dt = new DataTable("Intervention");
            dt.Load(reader);
            foreach (DataRow dr in dt.Rows)
            {
                yield return new BookletDetail
                {
                    BookletDetailId = Convert.ToInt32(dr["BookletDetailId"]),
                    BookletLeafNo = Convert.ToInt32(dr["BookletLeafNo"]),
                };
            }
        }

        /// <summary>
        /// Returns only the driver's contact numbers and email address, or null when no employee
        /// has this id.
        /// </summary>
        public Employee GetDriverDetails(int DriverId)
        {
            return _dbContext.tblEmployees.Where(s => s.EmployeeId == DriverId).
                Select(s => new Employee
                {
                    MobileNo = s.MobileNo,
                    EmergencyNo = s.EmergencyNo,
                    PhoneNo = s.PhoneNo,
                    EmailId = s.EmailId
                }).FirstOrDefault();
        }

 
        /// <summary>
        /// Lists the bookings of one branch with the names of the employee, the source, the
        /// destination and the branch, newest first. The text matches the booking number or the
        /// employee's name; DateTime.MinValue leaves that end of the booking-date range open.
        /// ProcessId picks the status in the order of the dashboard statistics: 1 new requests (in
        /// process), 2 approved, 3 rejected (handled, not approved), 4 completed; any other value
        /// lists them all.
        /// </summary>
        public BookingList GetBookingList(string SearchText, DateTime From, DateTime To, int BranchId, int ProcessId)
        {
            // These are inner joins, so a booking without a matching employee, source, destination
            // or branch row is left out. The search text is checked against the booking number and
            // against the first and last name joined by a space.
            var query = from s in _dbContext.tblBookings
                        join e in _dbContext.tblEmployees on s.EmployeeId equals e.EmployeeId
                        join src in _dbContext.tblDestinations on s.SourceId equals src.DestinationId
                        join dst in _dbContext.tblDestinations on s.DestinationId equals dst.DestinationId
                        join b in _dbContext.tblBranches on s.BranchId equals b.BranchId
                        where s.BranchId == BranchId
                              && (s.BookingNo.Contains(SearchText) || (e.FirstName + " " + e.LastName).Contains(SearchText))
                        select new { s, e, src, dst, b };

            if (From != DateTime.MinValue)
                query = query.Where(x => x.s.BookingDate >= From);
            if (To != DateTime.MinValue)
            {
                // The whole of the last day belongs to the range.
                DateTime _To = To.Date.AddDays(1);
                // _To is worked out outside the query, because Entity Framework cannot translate
                // DateTime.Date. For example, a To of 15:30 on some day becomes midnight at the
                // start of the next day, so a booking at 23:59 that day is still listed.
                query = query.Where(x => x.s.BookingDate < _To);
            }

            // Each status is a separate flag test. Status 1 tests only IsInProcess, so it is the
            // opposite of the "handled" state that AddBookingDetail sets.
            if (ProcessId == 1)
                query = query.Where(x => x.s.IsInProcess);
            else if (ProcessId == 2)
                query = query.Where(x => x.s.IsApproved);
            else if (ProcessId == 3)
                query = query.Where(x => !x.s.IsApproved && !x.s.IsInProcess);
            else if (ProcessId == 4)
                query = query.Where(x => x.s.IsCompleted);

            BookingList _BookingList = new BookingList();
            // The projection runs in the database. Sorting on the projected date with the id as
            // tie-break lists the newest bookings first, and bookings made at the same time by
            // descending id.
            _BookingList.BookingLists = query.Select(x => new Booking
            {
                BookingId = x.s.BookingId,
                BookingNo = x.s.BookingNo,
                BookingDate = x.s.BookingDate,
                EmployeeId = x.s.EmployeeId,
                NoofPassanger = x.s.NoofPassanger,
                JourneyDate = x.s.JourneyDate,
                JourneyTime = x.s.JourneyTime,
                SourceId = x.s.SourceId,
                DestinationId = x.s.DestinationId,
                ReturnDate = x.s.ReturnDate,
                ReturnTime = x.s.ReturnTime,
                Purpose = x.s.Purpose,
                IsInProcess = x.s.IsInProcess,
                IsApproved = x.s.IsApproved,
                IsCompleted = x.s.IsCompleted,
                BranchId = x.s.BranchId,
                UserId = x.s.UserId,
                EmployeeName = x.e.FirstName + " " + x.e.LastName,
                SourceName = x.src.DestinationName,
                DestinationName = x.dst.DestinationName,
                BranchName = x.b.BranchName
            }).OrderByDescending(s => s.BookingDate).ThenByDescending(s => s.BookingId).ToList();
            return _BookingList;
        }

        /// <summary>
        /// Lists the fuel-voucher leaves of the branch's active booklets that can still be handed
        /// out: the leaf is unused in its booklet and its number is not already allotted and used on
        /// a booking (the same rule as FillBookletDetailLists).
        /// </summary>
        public IList<BookingBookletDetail> FillBookingBookletDetailList(int BranchId)
        {
            // usedLeaves is only a query and is not run here; it becomes a NOT IN subquery of the
            // single SQL statement below. It matches on leaf number alone, so the same number in
            // another booklet is excluded as well.
            var usedLeaves = _dbContext.tblBookingBookletDetails.Where(s => s.IsUsed && s.IsAlloted).Select(s => s.BookletLeafNo);
            return (from d in _dbContext.tblBookletDetails
                    join b in _dbContext.tblBooklets on d.BookletId equals b.BookletId
                    where b.BranchId == BranchId && b.IsActive && !d.IsUsed && !usedLeaves.Contains(d.BookletLeafNo)
                    select new BookingBookletDetail
                    {
                        // IsAlloted starts false so that every listed leaf is offered unticked;
                        // BookletNo comes from the joined booklet for display.
                        BookletId = d.BookletId,
                        BookletNo = b.BookletNo,
                        BookletLeafNo = d.BookletLeafNo,
                        IsAlloted = false,
                        IsUsed = d.IsUsed
                    }).OrderBy(s => s.BookletNo).ThenBy(s => s.BookletLeafNo).ToList();
        }

        /// <summary>
        /// Fills the driver list: active employees of the branch who can drive, shown as
        /// "First Last (Code)" like EmployeeDL.FillEmployeeList.
        /// </summary>
        public IEnumerable<Employee> FillEmployeeList(int BranchId)
        {
            // The whole display text is placed in FirstName, so sorting on it sorts by first name,
            // then last name, then code.
            return _dbContext.tblEmployees.Where(s => s.BranchId == BranchId && s.IsActive && s.CanDrive).Select(s => new Employee()
            {
                FirstName = s.FirstName + " " + s.LastName + " (" + s.EmployeeCode + ")",
                EmployeeId = s.EmployeeId,
            }).OrderBy(s => s.FirstName).ToList();
        }

        /// <summary>
        /// Returns the vehicle with its make and model names for the approval form, or null when no
        /// vehicle has this id.
        /// </summary>
        public Vehicle GetVehicleDetails(int VehicleId)
        {
            // The inner joins mean that a vehicle without a matching make or model row also gives
            // null.
            return (from s in _dbContext.tblVehicles
                    join m in _dbContext.tblMakes on s.MakeId equals m.MakeId
                    join mm in _dbContext.tblMakeModels on s.MakeModelId equals mm.MakeModelId
                    where s.VehicleId == VehicleId
                    select new Vehicle
                    {
                        VehicleId = s.VehicleId,
                        MakeId = s.MakeId,
                        MakeModelId = s.MakeModelId,
                        FuelId = s.FuelId,
                        ColorId = s.ColorId,
                        VehicleTypeId = s.VehicleTypeId,
                        VehicleNo = s.VehicleNo,
                        VehicleRegistrationName = s.VehicleRegistrationName,
                        SittingCapacity = s.SittingCapacity,
                        NoofWheels = s.NoofWheels,
                        IsAc = s.IsAc,
                        VehicleAverage = s.VehicleAverage,
                        InsuranceFrom = s.InsuranceFrom,
                        InsuranceTo = s.InsuranceTo,
                        IsActive = s.IsActive,
                        BranchId = s.BranchId,
                        MakeName = m.MakeName,
                        MakeModelName = mm.ModelName
                    }).FirstOrDefault();
        }
        /// <summary>
        /// Releases the context only when called with disposing true; within this class only
        /// Dispose() calls it, and it always passes true. The flag is set in either case, so the
        /// context is disposed at most once.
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

        /// <summary>
        /// Disposes the context and tells the garbage collector not to finalize this object; a
        /// second call does nothing more because of the flag.
        /// </summary>
        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
