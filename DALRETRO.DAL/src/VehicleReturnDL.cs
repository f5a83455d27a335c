/*
 * Stores and reads vehicle returns for bookings through one Entity Framework context that every
 * method shares and that Dispose releases. Each write runs inside a TransactionScope. Adding a
 * return inserts the return row, marks the booking completed, copies the checklist and used
 * voucher leaves onto the booking's rows and posts a notification. Updating rewrites those fields,
 * and deleting restores the checklist and leaf flags before it removes the return. Reads either
 * project LINQ joins into VehicleReturn models or run parameterised SQL on the context's
 * connection and load the result into DataTables. The three writes catch every exception and
 * report failure only as false.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;

namespace DALRETRO.DAL
{
    /// <summary>
    /// Data layer for returns. It owns its context, so an instance should be disposed once the
    /// caller is done with it.
    /// </summary>
    public class VehicleReturnDL : IVehicleReturn, IDisposable
    {
        /// <summary>
        /// One context serves all calls on this instance, so entities loaded by one method stay
        /// tracked for the next one.
        /// </summary>
        DALRETROEntities _dbContext;
        public VehicleReturnDL()
        {
            _dbContext = new DALRETROEntities();
        }

        /// <summary>
        /// Records a return and applies its effects. Any missing row, duplicate match or save error
        /// throws inside the scope, and the catch turns that into false.
        /// </summary>
        public bool AddVehicleReturn(VehicleReturn _VehicleReturn)
        {
            try
            {
                // Every SaveChanges below joins this ambient transaction. If Complete is not
                // reached, disposing the scope rolls back all of the earlier saves together.
                using (TransactionScope Trans = new TransactionScope())
                {


                    // InsertedDateTime is DateTime.Now converted to the Windows zone "Central
                    // European Standard Time", so the stamp does not depend on the server's own
                    // zone. The later stamps in this file follow the same rule.
                    tblVehicleReturn tblVehicleReturn = new tblVehicleReturn
                    {
                        BookingId = _VehicleReturn.BookingId,
                        ReturnDate = _VehicleReturn.ReturnDate,
                        IsVehicleInGoodCondition = _VehicleReturn.IsVehicleInGoodCondition,
                        FinalReading = _VehicleReturn.FinalReading,
                        BranchId = _VehicleReturn.BranchId,
                        UserId = _VehicleReturn.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                    };
                    _dbContext.tblVehicleReturns.Add(tblVehicleReturn);
                    // This save runs first, so the return row exists in the transaction before the
                    // booking and checklist changes are made.
                    _dbContext.SaveChanges();


                    int vehicleId = 0;
                    // SingleOrDefault gives null when no booking matches, and the next line then
                    // throws. The catch turns that into false.
                    var qry = _dbContext.tblBookings.Where(s => s.BookingId == _VehicleReturn.BookingId).SingleOrDefault();
                    qry.IsCompleted = true;
                    _dbContext.SaveChanges();

                    // SingleOrDefault throws when a booking has more than one detail row, so this
                    // path requires exactly one. That row supplies the vehicle named in the
                    // notification.
                    var qry1 = _dbContext.tblBookingDetails.Where(s => s.BookingId == _VehicleReturn.BookingId).SingleOrDefault();
                    vehicleId = Convert.ToInt32(qry1.VehicleId);

                    // Each returned checklist item must match exactly one booking checklist row by
                    // booking and item. The return flag and the returning user and time are
                    // written onto that row.
                    foreach (var item in _VehicleReturn.VehicleReturnCheckLists)
                    {
                        var qry3 = _dbContext.tblBookingCheckLists.Where(s => s.BookingId == item.BookingId && s.CheckListItemId == item.CheckListItemId).SingleOrDefault();
                        qry3.IsProperInReturn = item.IsProperInReturn;
                        qry3.ReturnUserId = _VehicleReturn.UserId;
                        qry3.ReturnInsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                        _dbContext.SaveChanges();
                    }

                    // Each leaf is updated in two places: the booklet's own leaf row and the
                    // booking's copy of that leaf. Both lookups must find exactly one row.
                    foreach (var item in _VehicleReturn.VehicleReturnBookletDetailLists)
                    {
                        var qry3 = _dbContext.tblBookletDetails.Where(s => s.BookletId == item.BookletId && s.BookletLeafNo == item.BookletLeafNo).SingleOrDefault();
                        qry3.IsUsed = item.IsUsed;
                        _dbContext.SaveChanges();


                        var qry4 = _dbContext.tblBookingBookletDetails.Where(s => s.BookletId == item.BookletId && s.BookingId == item.BookingId && s.BookletId == item.BookletId && s.BookletLeafNo == item.BookletLeafNo).SingleOrDefault();
                        qry4.IsUsed = item.IsUsed;
                        qry4.ReturnUserId = _VehicleReturn.UserId;
                        qry4.ReturnInsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                        _dbContext.SaveChanges();


                    }



                    // The vehicle is read only to put its number into the notification text. A
                    // missing vehicle throws when that text is built.
                    var qry2 = _dbContext.tblVehicles.Where(s => s.VehicleId == vehicleId).SingleOrDefault();



                    // The type and role ids are fixed values passed to the notification table as
                    // they are. The message puts the return date, formatted day-month-year, ahead
                    // of the vehicle number on a new line.
                    tblNotification _Notification = new tblNotification
                    {
                        NotificationTypeId = 2,
                        NotificationSubject = " Vehicle Return",
                        NotificationMessage = " Vehicle Return on date " + _VehicleReturn.ReturnDate.ToString("dd-MM-yyyy") + "\n Vehicle No :" + qry2.VehicleNo,
                        NotificationForRoleId = 6,
                        IsRead = false,
                        GeneratorUserId = _VehicleReturn.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                    };
                    _dbContext.tblNotifications.Add(_Notification);
                    _dbContext.SaveChanges();


                    // Complete is the last step, so true is returned only after every save has
                    // succeeded and the transaction is marked for commit.
                    Trans.Complete();
                    return true;
                }
            }
            catch
            {
                return false;

            }
        }

        /// <summary>
        /// Rewrites an existing return and its checklist and leaf flags in one transaction. It
        /// returns false when the return id is not found, because the null then throws, or when any
        /// lookup fails.
        /// </summary>
        public bool UpdateVehicleReturn(VehicleReturn _VehicleReturn)
        {
            try
            {
                using (TransactionScope Trans = new TransactionScope())
                {
                    // Find looks up the primary key and can return an entity this context is
                    // already tracking, without going to the database.
                    var qry = _dbContext.tblVehicleReturns.Find(_VehicleReturn.VehicleReturnId);
                    qry.BookingId = _VehicleReturn.BookingId;
                    qry.ReturnDate = _VehicleReturn.ReturnDate;
                    qry.IsVehicleInGoodCondition = _VehicleReturn.IsVehicleInGoodCondition;
                    qry.FinalReading = _VehicleReturn.FinalReading;
                    qry.BranchId = _VehicleReturn.BranchId;
                    qry.UpdateUserId = _VehicleReturn.UpdateUserId;
                    qry.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                    _dbContext.SaveChanges();


                    // Only the return flag and the update time are changed on each checklist row.
                    // The original check values stay as they were.
                    foreach (var item in _VehicleReturn.VehicleReturnCheckLists)
                    {
                        var qry1 = _dbContext.tblBookingCheckLists.Where(s => s.BookingId == item.BookingId && s.CheckListItemId == item.CheckListItemId).SingleOrDefault();
                        qry1.IsProperInReturn = item.IsProperInReturn;
                        qry1.ReturnUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                        _dbContext.SaveChanges();
                    }

                    // Each leaf is matched on booking, booklet and leaf number together, and only
                    // the booking's copy of the leaf row is changed here.
                    foreach (var item in _VehicleReturn.VehicleReturnBookletDetailLists)
                    {
                        var qry1 = _dbContext.tblBookingBookletDetails.Where(s => s.BookletId == item.BookletId && s.BookingId == item.BookingId
                                          && s.BookletLeafNo == item.BookletLeafNo).SingleOrDefault();
                        qry1.IsUsed = item.IsUsed;
                        qry1.ReturnUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                        _dbContext.SaveChanges();
                    }
                    Trans.Complete();

                    return true;


                }
            }
            catch
            {
                return false;

            }
        }


        /// <summary>
        /// Lists the returns of one branch whose booking number or vehicle number contains the
        /// text, with the booking's source and destination names, newest first. DateTime.MinValue
        /// leaves that end of the return-date range open.
        /// </summary>
        public VehicleReturnList GetVehicleReturnList(string SearchText, DateTime FromDate, DateTime ToDate, int BranchId)
        {
            // The vehicle, detail and destination joins are left joins, so a return without them
            // still appears. In the search, a null vehicle number never matches, so such a return
            // is found only by its booking number.
            var query = from s in _dbContext.tblVehicleReturns
                        join b in _dbContext.tblBookings on s.BookingId equals b.BookingId
                        join bd in _dbContext.tblBookingDetails on s.BookingId equals bd.BookingId into bds
                        from bd in bds.DefaultIfEmpty()
                        join v in _dbContext.tblVehicles on bd.VehicleId equals v.VehicleId into vs
                        from v in vs.DefaultIfEmpty()
                        join src in _dbContext.tblDestinations on b.SourceId equals src.DestinationId into srcs
                        from src in srcs.DefaultIfEmpty()
                        join dst in _dbContext.tblDestinations on b.DestinationId equals dst.DestinationId into dsts
                        from dst in dsts.DefaultIfEmpty()
                        where s.BranchId == BranchId && (b.BookingNo.Contains(SearchText) || v.VehicleNo.Contains(SearchText))
                        select new { s, b, bd, v, src, dst };

            // FromDate is compared with its time of day kept, so a value with a time part excludes
            // earlier returns on that same day.
            if (FromDate != DateTime.MinValue)
                query = query.Where(x => x.s.ReturnDate >= FromDate);
            if (ToDate != DateTime.MinValue)
            {
                // The whole of the last day belongs to the range.
                DateTime _ToDate = ToDate.Date.AddDays(1);
                // For a ToDate at 15:30 on some day, _ToDate is midnight at the start of the next
                // day, so a return at 23:59 on the last day still passes the strict less-than.
                query = query.Where(x => x.s.ReturnDate < _ToDate);
            }

            var vehicleReturnList = new VehicleReturnList();
            // The int fields are guarded because a missing left-joined row would yield null, which
            // an int cannot hold. The string fields take null directly. Sorting by id after date
            // keeps rows with the same return date in a fixed order.
            vehicleReturnList.VehicleReturnLists = query.Select(x => new VehicleReturn
            {
                VehicleReturnId = x.s.VehicleReturnId,
                BookingId = x.s.BookingId,
                BookingDetailId = x.bd == null ? 0 : x.bd.BookingDetailId,
                ReturnDate = x.s.ReturnDate,
                IsVehicleInGoodCondition = x.s.IsVehicleInGoodCondition,
                FinalReading = x.s.FinalReading,
                BranchId = x.s.BranchId,
                UserId = x.s.UserId,
                BookingNo = x.b.BookingNo,
                VehicleId = x.v == null ? 0 : x.v.VehicleId,
                VehicleNo = x.v.VehicleNo,
                SourceName = x.src.DestinationName,
                DestinationName = x.dst.DestinationName
            }).OrderByDescending(s => s.ReturnDate).ThenByDescending(s => s.VehicleReturnId).ToList();
            return vehicleReturnList;
        }

        /// <summary>
        /// Returns one return with its booking's names, the checklist as recorded at the return and
        /// the fuel-voucher leaves of the booking detail, or null when no return has this id.
        /// </summary>
        public VehicleReturn GetReturnDetails(int VehicleReturnId, int BookingDetailId)
        {
            // Source and destination are left joins, so their names are null when the booking's
            // ids match no destination. The booking join is inner, so a return whose booking is
            // missing also gives null.
            var _VehicleReturn = (from s in _dbContext.tblVehicleReturns
                                  join b in _dbContext.tblBookings on s.BookingId equals b.BookingId
                                  join src in _dbContext.tblDestinations on b.SourceId equals src.DestinationId into srcs
                                  from src in srcs.DefaultIfEmpty()
                                  join dst in _dbContext.tblDestinations on b.DestinationId equals dst.DestinationId into dsts
                                  from dst in dsts.DefaultIfEmpty()
                                  where s.VehicleReturnId == VehicleReturnId
                                  select new VehicleReturn
                                  {
                                      VehicleReturnId = s.VehicleReturnId,
                                      BookingId = s.BookingId,
                                      ReturnDate = s.ReturnDate,
                                      IsVehicleInGoodCondition = s.IsVehicleInGoodCondition,
                                      FinalReading = s.FinalReading,
                                      BranchId = s.BranchId,
                                      UserId = s.UserId,
                                      BookingNo = b.BookingNo,
                                      SourceName = src.DestinationName,
                                      DestinationName = dst.DestinationName
                                  }).FirstOrDefault();
            if (_VehicleReturn == null)
                return null;

            // The detail id comes from the caller and is not checked against the return's booking.
            // It alone decides which vehicle, checklist rows and leaves are attached below.
            _VehicleReturn.BookingDetailId = BookingDetailId;
            var vehicle = (from bd in _dbContext.tblBookingDetails
                           join v in _dbContext.tblVehicles on bd.VehicleId equals v.VehicleId
                           where bd.BookingDetailId == BookingDetailId
                           select new { v.VehicleId, v.VehicleNo }).FirstOrDefault();
            // When the detail id matches no detail or vehicle, VehicleId and VehicleNo keep their
            // default values.
            if (vehicle != null)
            {
                _VehicleReturn.VehicleId = vehicle.VehicleId;
                _VehicleReturn.VehicleNo = vehicle.VehicleNo;
            }

            // These are the stored return flags for the detail, sorted by item name for display.
            // They are not the defaults that FillVehicleReturnCheckLists offers.
            _VehicleReturn.VehicleReturnCheckLists = (from tbd in _dbContext.tblBookingCheckLists
                                                      join b in _dbContext.tblCheckListItems on tbd.CheckListItemId equals b.CheckItemId
                                                      where tbd.BookingDetailId == BookingDetailId
                                                      select new VehicleReturnCheckList
                                                      {
                                                          BookingId = tbd.BookingId,
                                                          CheckListItemId = b.CheckItemId,
                                                          ItemName = b.CheckListItemName,
                                                          IsProper = tbd.IsProper,
                                                          IsProperInReturn = tbd.IsProperInReturn
                                                      }).OrderBy(s => s.ItemName).ToList();

            // Every leaf of the detail is listed here, whether allotted or not, sorted by booklet
            // number and then leaf number.
            _VehicleReturn.VehicleReturnBookletDetailLists = (from bb in _dbContext.tblBookingBookletDetails
                                                              join bk in _dbContext.tblBooklets on bb.BookletId equals bk.BookletId
                                                              where bb.BookingDetailId == BookingDetailId
                                                              select new VehicleReturnBookletDetail
                                                              {
                                                                  BookingId = bb.BookingId,
                                                                  BookletId = bb.BookletId,
                                                                  BookletNo = bk.BookletNo,
                                                                  BookletLeafNo = bb.BookletLeafNo,
                                                                  IsAlloted = bb.IsAlloted,
                                                                  IsUsed = bb.IsUsed
                                                              }).OrderBy(s => s.BookletNo).ThenBy(s => s.BookletLeafNo).ToList();
            return _VehicleReturn;
        }

        /// <summary>
        /// Lists the fuel-voucher leaves allotted to a booking, with the booklet number, for the
        /// return form to mark the used ones.
        /// </summary>
        public IList<VehicleReturnBookletDetail> FillVehicleReturnBookletDetailList(int BookingId)
        {
            // Only leaves flagged as allotted to the booking are offered, so leaves that are not
            // allotted cannot be marked as used.
            return (from bb in _dbContext.tblBookingBookletDetails
                    join bk in _dbContext.tblBooklets on bb.BookletId equals bk.BookletId
                    where bb.BookingId == BookingId && bb.IsAlloted
                    select new VehicleReturnBookletDetail
                    {
                        BookingId = bb.BookingId,
                        BookletId = bb.BookletId,
                        BookletNo = bk.BookletNo,
                        BookletLeafNo = bb.BookletLeafNo,
                        IsAlloted = bb.IsAlloted,
                        IsUsed = bb.IsUsed
                    }).OrderBy(s => s.BookletNo).ThenBy(s => s.BookletLeafNo).ToList();
        }
        /// <summary>
        /// Builds a table of every return in the branch, sorted by id, for download. The list is
        /// converted through JSON into a DataTable. On any error the message is written to the
        /// console and null is returned.
        /// </summary>
        public DataTable VehicleReturnList_Download(string SearchText, int BranchId)
        {
            try
            {
                var vehicleReturnList = new VehicleReturnList();

                vehicleReturnList.VehicleReturnLists = _dbContext.tblVehicleReturns.Where(s => s.BranchId == BranchId)
                            .Select(s => new VehicleReturn
                            {
                                VehicleReturnId = s.VehicleReturnId,
                                BookingId = s.BookingId,
                                IsVehicleInGoodCondition = s.IsVehicleInGoodCondition,
                                FinalReading = s.FinalReading,
                                ReturnDate = s.ReturnDate,
                                BranchId = s.BranchId,
                                UserId = s.UserId,
                                InsertedDateTime = s.InsertedDateTime,
                                UpdateUserId = s.UpdateUserId,
                                UpdateDateTime = s.UpdateDateTime
                            }).OrderBy(s => s.VehicleReturnId).ToList();

                // Newtonsoft serialises the list as a JSON array of objects. Its DataTable
                // converter then turns each property into a column and each object into a row.
                var returnData = JsonConvert.SerializeObject(vehicleReturnList.VehicleReturnLists);
                var serializedPO = JsonConvert.DeserializeObject<DataTable>(returnData);
                return serializedPO;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }

        }

        /// <summary>
        /// Undoes a return for one booking detail in one transaction. Its checklist rows and leaf
        /// rows are reset first, then the return row is removed, and any failure gives false.
        /// </summary>
        public bool DeleteVehicleReturn(int VehicleReturnId, int BookingDetailId)
        {
            try
            {
                using (TransactionScope Trans = new TransactionScope())
                {
                    // The rows are loaded and tracked first. The lookup in the loop then finds the
                    // same tracked entity for each row, so the changes apply to the loaded rows.
                    var query2 = _dbContext.tblBookingCheckLists.Where(s => s.BookingDetailId == BookingDetailId).ToList();

                    foreach (var item in query2)
                    {
                        var query3 = _dbContext.tblBookingCheckLists.Where(s => s.BookingDetailId == item.BookingDetailId && s.BookingId == item.BookingId && s.CheckListItemId == item.CheckListItemId).SingleOrDefault();
                        // Setting the return flag back to the outgoing IsProper value and clearing
                        // the remark leaves each item as it stood before the return. The user who
                        // recorded the return is stored as the one who reset it.
                        query3.IsProperInReturn = item.IsProper;
                        query3.ReturnRemark = null;
                        query3.ReturnUpdateUserId = item.ReturnUserId;
                        query3.ReturnUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                        _dbContext.SaveChanges();
                    }


                    var query4 = _dbContext.tblBookingBookletDetails.Where(s => s.BookingDetailId == BookingDetailId).ToList();

                    foreach (var item in query4)
                    {
                        var query5 = _dbContext.tblBookingBookletDetails.Where(s => s.BookingDetailId == item.BookingDetailId && s.BookingId == item.BookingId && s.BookletId == item.BookletId && s.BookletLeafNo == item.BookletLeafNo).SingleOrDefault();
                        // Each of the detail's leaf rows is set to not used, whatever it held
                        // before, and is stamped with the recording user and the current time.
                        query5.IsUsed = false;
                        query5.ReturnUpdateUserId = item.ReturnUserId;
                        query5.ReturnUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                        _dbContext.SaveChanges();
                    }


                    // When no return has this id, Find gives null and Remove throws. The catch
                    // then returns false, and the earlier resets in this transaction are rolled
                    // back.
                    tblVehicleReturn _VehicleReturn = _dbContext.tblVehicleReturns.Find(VehicleReturnId);
                    _dbContext.tblVehicleReturns.Remove(_VehicleReturn);
                    _dbContext.SaveChanges();
                    Trans.Complete();
                    return true;
                }

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gives the return form the booking's checklist items with their outgoing IsProper value.
        /// Every return flag starts as true for the user to clear, and the list is sorted by item
        /// name.
        /// </summary>
        public IList<VehicleReturnCheckList> FillVehicleReturnCheckLists(int BookingId)
        {
            VehicleReturnCheckListList _VehicleReturnCheckList = new VehicleReturnCheckListList();

            // The inner join drops any booking checklist row whose item id has no matching
            // checklist item.
            var result = _dbContext.tblCheckListItems.Join(_dbContext.tblBookingCheckLists,
                         b => b.CheckItemId, tbd => tbd.CheckListItemId, (b, tbd) => new { b, tbd })
                       .Where(h => h.tbd.BookingId == BookingId)
                       .Select(h => (new VehicleReturnCheckList
                       {
                           BookingId = h.tbd.BookingId,
                           CheckListItemId = h.b.CheckItemId,
                           ItemName = h.b.CheckListItemName,
                           IsProper = h.tbd.IsProper,
                           IsProperInReturn = true

                       })).ToList().OrderBy(s => s.ItemName);


            // The wrapper object only holds the list, and the list itself is what gets returned.
            _VehicleReturnCheckList.VehicleReturnCheckListLists = result.ToList();
            return _VehicleReturnCheckList.VehicleReturnCheckListLists;

        }
        /// <summary>
        /// Builds a one-table report for a return. The first query collects the used leaves as
        /// "booklet#leaf" strings, and the second returns the booking, the odometer start and end
        /// readings and those leaves.
        /// </summary>
        public DataTable FillVehicleReturn(int VehicleReturnId)
        {

            string sQuery = string.Empty;
            // Leaves are found through the return's booking, not a single booking detail, and only
            // those flagged as used are included.
            sQuery = "Select CONCAT(tb.BookletNo,'#',tbbl.BookletLeafNo) AS BookletLeafNo \r\n" +
                     "FROM tblVehicleReturn tvr \r\nJOIN tblBookingBookletDetail tbbl ON tvr.BookingId = tbbl.BookingId\r\n" +
                     "JOIN tblBooklet tb ON tbbl.BookletId = tb.BookletId\r\n" +
                     "WHERE tbbl.IsUsed=1 AND tvr.VehicleReturnId=@VehicleReturnId";


            var cmd = this._dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = sQuery;
            cmd.CommandType = CommandType.Text;
            var prm = cmd.CreateParameter();
            prm.ParameterName = "@VehicleReturnId";
            prm.Value = VehicleReturnId;
            cmd.Parameters.Add(prm);
            // When the shared connection is already open it is closed and opened again, so
            // ExecuteReader always runs on a freshly opened connection.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();
            System.Data.Common.DbDataReader oItems = cmd.ExecuteReader();
            System.Data.DataTable CarBooklets = new System.Data.DataTable("Booklet");
            CarBooklets.Load(oItems);
            string Booklet = "";

            // For used leaves 3 and 4 of booklet 12, the rows "12#3" and "12#4" give "12#3,12#4,"
            // and TrimEnd then removes the final comma. With no used leaves the text stays empty.
            foreach (DataRow dr in CarBooklets.Rows)
            {
                Booklet = Booklet + dr["BookletLeafNo"].ToString() + ",";
            }
            Booklet = Booklet.TrimEnd(',');
            // The LEFT JOIN keeps the return even when its booking has no detail row, in which
            // case the start reading is null. A booking with several detail rows gives one row per
            // detail. The leaf column carries the used leaves joined by commas.
            sQuery = "SELECT tvr.BookingId,tbl.StartReading AS OdometerStartReading,tvr.FinalReading AS OdometerEndReading,@BookletLeafNo As BookletLeafNo\r\n" +
                     "FROM tblVehicleReturn tvr \r\n" +
                     "JOIN tblBooking tb ON tvr.BookingId = tb.BookingId\r\n" +
                     "LEFT JOIN tblBookingDetail tbl ON tb.BookingId = tbl.BookingId\r\n" +
                     "WHERE tvr.VehicleReturnId=@VehicleReturnId";


            cmd = this._dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = sQuery;
            cmd.CommandType = CommandType.Text;
            prm = cmd.CreateParameter();
            prm.ParameterName = "@VehicleReturnId";
            prm.Value = VehicleReturnId;
            cmd.Parameters.Add(prm);
            // The joined leaf text is passed as a parameter and returned as a constant column, so
            // every row carries the same value.
            var leafPrm = cmd.CreateParameter();
            leafPrm.ParameterName = "@BookletLeafNo";
            leafPrm.Value = Booklet;
            cmd.Parameters.Add(leafPrm);
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();
            oItems = cmd.ExecuteReader();
            CarBooklets = new System.Data.DataTable("CarReturn");
            CarBooklets.Load(oItems);
            // AcceptChanges commits the loaded rows, so the table has no pending changes when it
            // is returned.
            CarBooklets.AcceptChanges();
            return CarBooklets;
        }


        /// <summary>
        /// Returns each checklist row of the return's booking with the item name, the outgoing flag
        /// and the return flag, by raw SQL on the context's connection.
        /// </summary>
        public DataTable FillCheckListItem(int VehicleReturnId)
        {
            

            // The join goes through the booking id, so the checklist rows of every detail of that
            // booking are included. An unknown return id gives an empty table that still has its
            // columns.
            string sQuery = "SELECT tcl.CheckListItemName As CheckListItemName,tbcl.IsProper,tbcl.IsProperInReturn \r\n" +
                            "FROM tblBookingCheckList tbcl \r\n" +
                            "JOIN tblVehicleReturn tvr ON tbcl.BookingId = tvr.BookingId\r\n" +
                            "JOIN tblCheckListItem tcl ON tbcl.CheckListItemId = tcl.CheckItemId\r\n" +
                            "WHERE tvr.VehicleReturnId=@VehicleReturnId";


            var cmd = this._dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = sQuery;
            cmd.CommandType = CommandType.Text;
            var prm = cmd.CreateParameter();
            prm.ParameterName = "@VehicleReturnId";
            prm.Value = VehicleReturnId;
            cmd.Parameters.Add(prm);
            // This reopens the connection in the same way FillVehicleReturn does before reading.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();

            DbDataReader oItems = cmd.ExecuteReader();
            DataTable CarBooklets = new DataTable("VehicleCheckListItem");
            CarBooklets.Load(oItems);


            return CarBooklets;
        }



        /// <summary>
        /// This flag makes later calls to Dispose do nothing once the context has been disposed.
        /// </summary>
        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The context is a managed object, so it is disposed only when the call comes from
                // Dispose rather than from finalisation.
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
            // Suppressing finalisation tells the runtime that no finaliser needs to run for this
            // object after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
    }
}
