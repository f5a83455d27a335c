/*
 * Records service requests raised for a vehicle, each a header row in tblInterventions plus one
 * row per checklist item in tblInterventionItems, and reads them back for a branch. Add and delete
 * run their header and item writes inside a TransactionScope, so these steps commit or roll back
 * together. Update saves header and item changes with separate calls outside any scope. Lookups
 * join vehicles, service types, employees and checklist items to add display names. The fill
 * methods propose items from the booking checklist of a vehicle's trip. FillIntervention bypasses
 * Entity Framework and runs two parameterised SQL queries on the context's own connection,
 * returning them as a DataSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using DALRETRO.DAL.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;
using Newtonsoft.Json;
using System.Transactions;
namespace DALRETRO.DAL
{
    public class InterventionDL:IIntervention, IDisposable
    {
        /// <summary>
        /// Shared by every call on this instance. FillIntervention also takes this context's
        /// database connection for its raw commands.
        /// </summary>
        private DALRETROEntities _dbContext;
        private bool disposed = false;

        public InterventionDL()
        {
            _dbContext = new DALRETROEntities();
        }
        public bool AddIntervention(Intervention _Intervention)
        {
            try
            {
                // Every SaveChanges inside runs in one ambient transaction. If an exception leaves
                // the block before Complete, disposing the scope rolls back the header and all
                // items together.
                using (TransactionScope scope = new TransactionScope())
                {
                    tblIntervention objIntervention = new tblIntervention
                    {
                        RequestDate = _Intervention.RequestDate,
                        VehicleId = _Intervention.VehicleId,
                        StructureUnitId = _Intervention.StructureUnitId,
                        ServiceTypeId = _Intervention.ServiceTypeId,
                        DeadlineDate = _Intervention.DeadlineDate,
                        ServiceChefId = _Intervention.ServiceChefId,
                        CarManagerId = _Intervention.CarManagerId,
                        FindingsRemark = _Intervention.FindingsRemark,
                        BranchId = _Intervention.BranchId,
                        IsInProcess = _Intervention.IsInProcess,
                        IsApproved = _Intervention.IsApproved,
                        UserId = _Intervention.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                    };
                    _dbContext.tblInterventions.Add(objIntervention);
                    // The header is saved first so the database assigns InterventionId, which
                    // Entity Framework writes back into objIntervention and each item row needs.
                    _dbContext.SaveChanges();

                    int InterventionId = objIntervention.InterventionId;

                    // An empty list stores a header with no items. A null list throws here, and
                    // the whole insert is rolled back.
                    foreach (var item in _Intervention.InterventionItemsLists)
                    {
                        tblInterventionItem objItem = new tblInterventionItem
                        {
                            InterventionId = InterventionId,
                            CheckItemId = item.CheckItemId

                        };
                        _dbContext.tblInterventionItems.Add(objItem);
                        _dbContext.SaveChanges();
                    }

                    // Complete only marks the work as done. The commit happens when the using
                    // block disposes the scope on the way out with true.
                    scope.Complete();
                    return true;

                }
                
            }
            catch (Exception ex)
            {
                // The error goes to the console only; the caller just receives false.
                Console.WriteLine(ex.Message + ex.StackTrace);
                return false;
            }
            
        }
        public bool UpdateIntervention(Intervention _Intervention)
        {
            try
            {
                // No TransactionScope here, so each SaveChanges below commits on its own. An
                // unknown id gives null, the next line throws, and false is returned before
                // anything is saved.
                var intervention = _dbContext.tblInterventions.Find(_Intervention.InterventionId);
                // Assigns the same id the row was found by, so the key does not change.
                intervention.InterventionId = _Intervention.InterventionId;
                intervention.RequestDate = _Intervention.RequestDate;
                intervention.VehicleId = _Intervention.VehicleId;
                intervention.StructureUnitId = _Intervention.StructureUnitId;
                intervention.ServiceTypeId = _Intervention.ServiceTypeId;
                intervention.DeadlineDate = _Intervention.DeadlineDate;
                intervention.ServiceChefId = _Intervention.ServiceChefId;
                intervention.CarManagerId = _Intervention.CarManagerId;
                intervention.IsInProcess = _Intervention.IsInProcess;
                intervention.IsApproved = _Intervention.IsApproved;
                intervention.FindingsRemark = _Intervention.FindingsRemark;
                intervention.BranchId = _Intervention.BranchId;
                intervention.UpdateUserId = _Intervention.UpdateUserId;
                // Only the update audit pair is written; UserId and InsertedDateTime keep their
                // insert values.
                intervention.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();

                // Items are replaced wholesale: every stored item of the request is deleted, then
                // one row is added per incoming item, so the stored set ends up matching the list
                // and item ids change on every update. Example: stored items for check items 1 and
                // 2 with incoming 2 and 3 delete both rows and insert new rows for 2 and 3.
                List<tblInterventionItem> checklist = _dbContext.tblInterventionItems
                                                           .Where(s => s.InterventionId == _Intervention.InterventionId).ToList();

                foreach (tblInterventionItem item in checklist)
                {
                    _dbContext.tblInterventionItems.Remove(item);
                    _dbContext.SaveChanges();
                }

                foreach (InterventionItems item in _Intervention.InterventionItemsLists)
                {
                    tblInterventionItem objChecklist = new tblInterventionItem
                    {
                        InterventionId = _Intervention.InterventionId,
                        CheckItemId = item.CheckItemId

                    };
                    _dbContext.tblInterventionItems.Add(objChecklist);
                    _dbContext.SaveChanges();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        public Intervention GetIntervention(int InterventionId)
        {
            // Null when no request has the id. InterventionItemsLists is not filled here;
            // GetInterventionItems supplies the items.
            return (from s in _dbContext.tblInterventions
                    where s.InterventionId == InterventionId
                    select new Intervention
                    {
                        InterventionId = s.InterventionId,
                        RequestDate = s.RequestDate,
                        VehicleId = s.VehicleId,
                        StructureUnitId = s.StructureUnitId,
                        ServiceTypeId = s.ServiceTypeId,
                        DeadlineDate = s.DeadlineDate,
                        ServiceChefId = (int)s.ServiceChefId,
                        CarManagerId = (int)s.CarManagerId,
                        FindingsRemark = s.FindingsRemark,
                        IsApproved = s.IsApproved,
                        IsInProcess  = s.IsInProcess,
                        BranchId = s.BranchId,
                        UserId = s.UserId

                    }).FirstOrDefault();
        }
        /// <summary>
        /// Lists the requests of one branch whose vehicle number contains the text, with the
        /// vehicle number, service type, car manager and service chef names, newest first.
        /// </summary>
        public InterventionList GetInterventionList(string SearchText, int BranchId)
        {
            InterventionList objInterventionList = new InterventionList();
            // The vehicle is an inner join, so a request whose vehicle row is missing is left out.
            // Service type, car manager and service chef are left joins, so a missing one gives a
            // null type name or an empty employee name instead of dropping the request. Null
            // manager or chef ids become 0.
            objInterventionList.InterventionLists = (from s in _dbContext.tblInterventions
                                                     join v in _dbContext.tblVehicles on s.VehicleId equals v.VehicleId
                                                     join st in _dbContext.tblServiceTypes on s.ServiceTypeId equals st.ServiceTypeId into sts
                                                     from st in sts.DefaultIfEmpty()
                                                     join cm in _dbContext.tblEmployees on s.CarManagerId equals cm.EmployeeId into cms
                                                     from cm in cms.DefaultIfEmpty()
                                                     join sc in _dbContext.tblEmployees on s.ServiceChefId equals sc.EmployeeId into scs
                                                     from sc in scs.DefaultIfEmpty()
                                                     where s.BranchId == BranchId && v.VehicleNo.Contains(SearchText)
                                                     select new Intervention
                                                     {
                                                         InterventionId = s.InterventionId,
                                                         RequestDate = s.RequestDate,
                                                         CarManagerId = s.CarManagerId ?? 0,
                                                         ServiceChefId = s.ServiceChefId ?? 0,
                                                         ServiceTypeId = s.ServiceTypeId,
                                                         StructureUnitId = s.StructureUnitId,
                                                         DeadlineDate = s.DeadlineDate,
                                                         FindingsRemark = s.FindingsRemark,
                                                         VehicleId = s.VehicleId,
                                                         IsApproved = s.IsApproved,
                                                         IsInProcess = s.IsInProcess,
                                                         BranchId = s.BranchId,
                                                         UserId = s.UserId,
                                                         VehicleNo = v.VehicleNo,
                                                         ServiceType = st.ServiceTypeName,
                                                         CarManagerName = cm == null ? string.Empty : cm.FirstName + " " + cm.LastName,
                                                         ServiceChefName = sc == null ? string.Empty : sc.FirstName + " " + sc.LastName
                                                     }).OrderByDescending(s => s.RequestDate).ThenByDescending(s => s.InterventionId).ToList();
            return objInterventionList;
        }

        /// <summary>
        /// Lists the checklist items stored on one request, with the item names.
        /// </summary>
        public IList<InterventionItems> GetInterventionItems(int InterventionId)
        {
            // An inner join, so a stored item whose checklist item row is missing is not listed.
            return (from ii in _dbContext.tblInterventionItems
                    join c in _dbContext.tblCheckListItems on ii.CheckItemId equals c.CheckItemId
                    where ii.InterventionId == InterventionId
                    select new InterventionItems
                    {
                        InterventionItemId = ii.InterventionItemId,
                        InterventionId = ii.InterventionId,
                        CheckItemId = ii.CheckItemId,
                        ChecklistItemName = c.CheckListItemName
                    }).OrderBy(s => s.ChecklistItemName).ToList();
        }

        /// <summary>
        /// Proposes the items of a new request: the checklist items of the booking, on its trip with
        /// this vehicle, that came back not proper.
        /// </summary>
        public IList<InterventionItems> FillInterventionItems(int VehicleId, int BookingId)
        {
            // Joining the booking detail keeps only checklist rows recorded for this vehicle
            // within the booking. InterventionItemId and InterventionId stay 0 because these items
            // are not stored yet.
            return (from bc in _dbContext.tblBookingCheckLists
                    join bd in _dbContext.tblBookingDetails on bc.BookingDetailId equals bd.BookingDetailId
                    join c in _dbContext.tblCheckListItems on bc.CheckListItemId equals c.CheckItemId
                    where bc.BookingId == BookingId && bd.VehicleId == VehicleId && !bc.IsProperInReturn
                    select new InterventionItems
                    {
                        CheckItemId = bc.CheckListItemId,
                        ChecklistItemName = c.CheckListItemName
                    }).OrderBy(s => s.ChecklistItemName).ToList();
        }

        /// <summary>
        /// Proposes the items of a new request for a vehicle without a booking: the checklist items
        /// that came back not proper from the vehicle's latest trip.
        /// </summary>
        public IList<InterventionItems> FillInterventionItems_Vehicle(int VehicleId)
        {
            // The latest trip is the booking detail with the highest BookingDetailId. Example:
            // details 12 in booking 4 and 15 in booking 6 pick booking 6. FillInterventionItems
            // then takes the not-proper items of every detail of booking 6 for this vehicle.
            var lastDetail = _dbContext.tblBookingDetails.Where(s => s.VehicleId == VehicleId)
                .OrderByDescending(s => s.BookingDetailId).Select(s => new { s.BookingDetailId, s.BookingId }).FirstOrDefault();
            // A vehicle with no booking details gets an empty list, not null.
            if (lastDetail == null)
                return new List<InterventionItems>();
            return FillInterventionItems(VehicleId, lastDetail.BookingId);
        }
        public DataTable InterventionList_Download(string SearchText, int BranchId)
        {
            try
            {
                InterventionList objInterventionList = new InterventionList();
                // Every request of the branch is returned, unordered, with the audit columns
                // copied.
                objInterventionList.InterventionLists = (from s in _dbContext.tblInterventions
                                                         where s.BranchId == BranchId
                                                         select new Intervention
                                                         {
                                                             InterventionId = s.InterventionId,
                                                             RequestDate = s.RequestDate,
                                                             CarManagerId = (int)s.CarManagerId,
                                                             ServiceChefId = (int)s.ServiceChefId,
                                                             ServiceTypeId = s.ServiceTypeId,
                                                             StructureUnitId = s.StructureUnitId,
                                                             DeadlineDate = s.DeadlineDate,
                                                             FindingsRemark = s.FindingsRemark,
                                                             VehicleId = s.VehicleId,
                                                             BranchId = s.BranchId,
                                                             UserId = s.UserId,
                                                             InsertedDateTime = s.InsertedDateTime,
                                                             UpdateUserId = s.UpdateUserId,
                                                             UpdateDateTime = s.UpdateDateTime

                                                         }).ToList();
                string JsonString = JsonConvert.SerializeObject(objInterventionList.InterventionLists);
                // The JSON round trip gives a DataTable whose columns follow the serialized
                // Intervention properties.
                return JsonConvert.DeserializeObject<DataTable>(JsonString);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        public DataSet FillIntervention(int InterventionId)
        {
            DataSet ds = new DataSet();
            string strQuery = string.Empty;

            // First query, one row for the request. The raised-by name comes from the employee
            // linked to the user who created the request. The request date becomes day-month-year
            // text with dashes through style 105. The joins are inner, so a missing service type,
            // unit or vehicle gives an empty table.
            strQuery = @"SELECT (SELECT CONCAT(te.FirstName,' ',te.LastName) FROM tblEmployee te JOIN tblUser tu ON te.EmployeeId = tu.EmployeeId WHERE tu.UserId= i.UserId) As InterventionRaisedBy,CONVERT(VARCHAR(10),i.RequestDate,105) AS RequestDate,st.ServiceTypeName As ServiceType,tv.VehicleNo As VehicleNo,tu.UnitName AS StructureUnitName 
                    FROM tblIntervention i
                    JOIN tblServiceType st ON i.ServiceTypeId = st.ServiceTypeId
                    JOIN tblUnit tu ON i.StructureUnitId = tu.UnitId
                    JOIN tblVehicle tv ON i.VehicleId = tv.VehicleId 
                    WHERE i.InterventionId=@InterventionId";

            // The command runs on the context's connection outside change tracking. The id is
            // bound as a parameter, not pasted into the SQL text.
            System.Data.Common.DbCommand cmd = _dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = strQuery;
            cmd.CommandType = CommandType.Text;
            System.Data.Common.DbParameter param = cmd.CreateParameter();
            param.ParameterName = "@InterventionId";
            param.Value = InterventionId;
            cmd.Parameters.Add(param);
            // Whatever state the connection is in, it is freshly opened before ExecuteReader. An
            // already open connection is closed and opened again first.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();
            System.Data.Common.DbDataReader reader = cmd.ExecuteReader();
            DataTable dt = new DataTable("Intervention");
            dt.Load(reader);
            ds.Tables.Add(dt);

            // Second query, one row per stored item with its name. IsProper and IsProperInReturn
            // are constant 0 columns, not stored values.
            strQuery = @"SELECT tc.CheckListItemName,0 AS IsProper,0 AS IsProperInReturn
                    FROM tblInterventionItems ii
                    JOIN tblCheckListItem tc ON ii.CheckItemId = tc.CheckItemId
                    WHERE ii.InterventionId=@InterventionId";

            cmd = _dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = strQuery;
            cmd.CommandType = CommandType.Text;
            param = cmd.CreateParameter();
            param.ParameterName = "@InterventionId";
            param.Value = InterventionId;
            cmd.Parameters.Add(param);
            // The connection is still open from the first query at this point, so this branch
            // closes and reopens it before the second reader.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();
            reader = cmd.ExecuteReader();
            dt = new DataTable("VehicleCheckListItem");
            dt.Load(reader);
            ds.Tables.Add(dt);

            // Table 0 is the header ("Intervention") and table 1 the items
            // ("VehicleCheckListItem"). The connection is left open on return.
            return ds;
        }
        public bool DeleteIntervention(int InterventionId)
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // The items hold the request's id, so they are removed before the header. Each
                    // removal is saved inside the scope, so a later failure rolls all of them
                    // back.
                    List<tblInterventionItem> checklist = _dbContext.tblInterventionItems
                                                               .Where(s => s.InterventionId == InterventionId).ToList();

                    foreach (tblInterventionItem item in checklist)
                    {
                        _dbContext.tblInterventionItems.Remove(item);
                        _dbContext.SaveChanges();
                    }
                    // An unknown id gives null; Remove then throws and the method returns false, and
                    // the item deletes are rolled back.
                    var intervention = _dbContext.tblInterventions.Find(InterventionId);
                    _dbContext.tblInterventions.Remove(intervention);
                    _dbContext.SaveChanges();
                    scope.Complete();
                    return true;
                }
            }
            catch
            {
                return false;
            }

        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();
                }
            }
            // Set even when disposing is false; the context is then left alone.
            this.disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
