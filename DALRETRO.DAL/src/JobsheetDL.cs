/*
 * Reads and writes job sheet headers through one Entity Framework context, created per instance
 * and shared by every method until Dispose releases it. Writes map the entity onto a tblJobSheet
 * row, stamp the server's local time converted to Central European time, and save at once.
 * Failures come back as false or null instead of being thrown. Reads either project the table
 * columns directly or pass a filtered query to JobsheetHeaders, which adds display names and is
 * also called by JobsheetDetailDL. GetMaxJobsheetNo proposes the next number from the highest id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DALRETRO.Core.Entity;
using Newtonsoft.Json;
using DALRETRO.Core.Repository;
using System.Data.SqlClient;
using DALRETRO.DAL.Entity;
using System.Transactions;

namespace DALRETRO.DAL
{
    /// <summary>
    /// Data access for job sheet headers. Each instance owns one DALRETROEntities context until it
    /// is disposed.
    /// </summary>
    public class JobsheetDL : IJobsheet, IDisposable
    {
        /// <summary>
        /// Every method shares this context, so an entity loaded by one call stays tracked for
        /// later calls on the same instance; once Dispose has run, calls that use it fail.
        /// </summary>
        private DALRETROEntities _dbContext;
        private bool disposed = false;
        public JobsheetDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #region "RecordEntry/Delete"
        /// <summary>
        /// Inserts a new header and returns true once SaveChanges succeeds; JobsheetId is left to
        /// the database, and any exception is written to the console and becomes false.
        /// </summary>
        public bool AddJobsheet(Jobsheet _Jobsheet)
        {
            try
            {
                // DateTime.Now is the server's local time and is converted to Central European
                // time for the stamp; a zone id the system does not know throws, which the catch
                // reports as false.
                tblJobSheet _tblJobSheet = new tblJobSheet
                {
                    JobsheetNo=_Jobsheet.JobsheetNo,
                    CarManagerId=_Jobsheet.CarManagerId,
                    JobsheetDate=_Jobsheet.JobsheetDate,
                    TechnicianId = _Jobsheet.TechnicianId,
                    ServiceTypeId = _Jobsheet.ServiceTypeId,
                    StructureUnitId = _Jobsheet.StructureUnitId,
                    VehicleId = _Jobsheet.VehicleId,
                    BranchId = _Jobsheet.BranchId,
                    UserId = _Jobsheet.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };
                _dbContext.tblJobSheets.Add(_tblJobSheet);
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Loads the row by JobsheetId and overwrites every editable column; UserId and
        /// InsertedDateTime keep their first values, while UpdateUserId and UpdateDateTime record
        /// this change. When no row has the id, Find returns null and the first assignment throws,
        /// so the result is false, as for any failing save.
        /// </summary>
        public bool UpdateJobsheet(Jobsheet _Jobsheet)
        {
            try
            {
                tblJobSheet _tblJobSheet = _dbContext.tblJobSheets.Find(_Jobsheet.JobsheetId);
                _tblJobSheet.JobsheetNo = _Jobsheet.JobsheetNo;
                _tblJobSheet.CarManagerId = _Jobsheet.CarManagerId;
                _tblJobSheet.JobsheetDate = _Jobsheet.JobsheetDate;
                _tblJobSheet.TechnicianId = _Jobsheet.TechnicianId;
                _tblJobSheet.ServiceTypeId = _Jobsheet.ServiceTypeId;
                _tblJobSheet.StructureUnitId = _Jobsheet.StructureUnitId;
                _tblJobSheet.VehicleId = _Jobsheet.VehicleId;
                _tblJobSheet.BranchId = _Jobsheet.BranchId;
                _tblJobSheet.UpdateUserId = _Jobsheet.UpdateUserId;
                _tblJobSheet.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region "View"
        /// <summary>
        /// Returns only the stored ids without display names, projected in the database, or null
        /// when the id is absent.
        /// </summary>
        public Jobsheet GetJobsheet(int JobsheetId)
        {
            return _dbContext.tblJobSheets.Where(s => s.JobsheetId == JobsheetId).Select(s => new Jobsheet
            {
                JobsheetId=s.JobsheetId,
                JobsheetNo=s.JobsheetNo,
                JobsheetDate=s.JobsheetDate,
                VehicleId=s.VehicleId,
                ServiceTypeId=s.ServiceTypeId,
                StructureUnitId=s.StructureUnitId,
                CarManagerId=s.CarManagerId,
                TechnicianId=s.TechnicianId,
                BranchId=s.BranchId,
                UserId=s.UserId
                
            }).FirstOrDefault();
        }
        /// <summary>
        /// Lists the job sheets of one branch whose number or vehicle number contains the text, with
        /// the display names of the vehicle, make, model, technician, car manager, service type and
        /// structure unit, newest first.
        /// </summary>
        public JobsheetList GetJobsheetList(string SearchText, int BranchId)
        {
            JobsheetList _JobsheetList = new JobsheetList();
            // The filter runs in SQL: a job sheet matches when its number, or its vehicle's
            // number, contains the text. JobsheetHeaders returns a loaded list, so the sort that
            // follows runs in memory: newest JobsheetDate first, and for equal dates the higher
            // JobsheetId first.
            _JobsheetList.JobsheetLists = JobsheetHeaders(_dbContext, _dbContext.tblJobSheets.Where(s => s.BranchId == BranchId
                && (s.JobsheetNo.Contains(SearchText) || _dbContext.tblVehicles.Any(v => v.VehicleId == s.VehicleId && v.VehicleNo.Contains(SearchText)))))
                .OrderByDescending(s => s.JobsheetDate).ThenByDescending(s => s.JobsheetId).ToList();
            return _JobsheetList;
        }

        /// <summary>
        /// Returns one job sheet with the same display names as the list, or null when no job sheet
        /// has this id.
        /// </summary>
        public Jobsheet GetJobsheetDetails(int JobsheetId)
        {
            return JobsheetHeaders(_dbContext, _dbContext.tblJobSheets.Where(s => s.JobsheetId == JobsheetId)).FirstOrDefault();
        }

        /// <summary>
        /// Reads the given job sheets with their display names. The names come from left joins, so
        /// a missing vehicle, employee, service type or unit leaves its name empty.
        /// </summary>
        internal static IList<Jobsheet> JobsheetHeaders(DALRETROEntities _dbContext, IQueryable<tblJobSheet> JobSheets)
        {
            // ToList sends the query with all its joins to the database. The second tblEmployees
            // join reads the same table again, this time for the car manager. Make and model are
            // joined through the vehicle row, so a missing vehicle also leaves the make and model
            // names empty.
            var rows = (from s in JobSheets
                        join v in _dbContext.tblVehicles on s.VehicleId equals v.VehicleId into vs
                        from v in vs.DefaultIfEmpty()
                        join m in _dbContext.tblMakes on v.MakeId equals m.MakeId into ms
                        from m in ms.DefaultIfEmpty()
                        join mm in _dbContext.tblMakeModels on v.MakeModelId equals mm.MakeModelId into mms
                        from mm in mms.DefaultIfEmpty()
                        join t in _dbContext.tblEmployees on s.TechnicianId equals t.EmployeeId into ts
                        from t in ts.DefaultIfEmpty()
                        join cm in _dbContext.tblEmployees on s.CarManagerId equals cm.EmployeeId into cms
                        from cm in cms.DefaultIfEmpty()
                        join st in _dbContext.tblServiceTypes on s.ServiceTypeId equals st.ServiceTypeId into sts
                        from st in sts.DefaultIfEmpty()
                        join u in _dbContext.tblUnits on s.StructureUnitId equals u.UnitId into us
                        from u in us.DefaultIfEmpty()
                        select new
                        {
                            s,
                            VehicleNo = v.VehicleNo,
                            VehicleAverage = v.VehicleAverage,
                            MakeName = m.MakeName,
                            MakeModelName = mm.ModelName,
                            TechnicianName = t.FirstName + " " + t.LastName,
                            CarManagerName = cm.FirstName + " " + cm.LastName,
                            ServiceTypeName = st.ServiceTypeName,
                            StructureUnitName = u.UnitName
                        }).ToList();

            // VehicleAverage is a number in the table and text in the entity, so it is converted
            // after the rows are read.
            return rows.Select(x => new Jobsheet
            {
                JobsheetId = x.s.JobsheetId,
                JobsheetNo = x.s.JobsheetNo,
                JobsheetDate = x.s.JobsheetDate,
                VehicleId = x.s.VehicleId,
                ServiceTypeId = x.s.ServiceTypeId,
                StructureUnitId = x.s.StructureUnitId,
                CarManagerId = x.s.CarManagerId,
                TechnicianId = x.s.TechnicianId,
                BranchId = x.s.BranchId,
                UserId = x.s.UserId,
                VehicleNo = x.VehicleNo,
                VehicleAverage = x.VehicleAverage.HasValue ? x.VehicleAverage.Value.ToString() : string.Empty,
                MakeName = x.MakeName,
                MakeModelName = x.MakeModelName,
                TechnicianName = x.TechnicianName,
                CarManagerName = x.CarManagerName,
                ServiceTypeName = x.ServiceTypeName,
                StructureUnitName = x.StructureUnitName
            }).ToList();
        }
        /// <summary>
        /// Exports the branch's job sheets whose number contains the text as a DataTable sorted by
        /// number, with the audit columns the other reads leave out; vehicle numbers are not
        /// searched here. Errors are written to the console and give null.
        /// </summary>
        public DataTable JobsheetList_Download(string SearchText, int BranchId)
        {
            try
            {
                JobsheetList _JobsheetList = new JobsheetList();
                _JobsheetList.JobsheetLists = _dbContext.tblJobSheets.Where(s => s.BranchId == BranchId && s.JobsheetNo.Contains(SearchText))
                    .Select(s => new Jobsheet
                    {
                        JobsheetId = s.JobsheetId,
                        JobsheetNo = s.JobsheetNo,
                        JobsheetDate = s.JobsheetDate,
                        VehicleId = s.VehicleId,
                        TechnicianId = s.TechnicianId,
                        CarManagerId=s.CarManagerId,
                        ServiceTypeId = s.ServiceTypeId,
                        StructureUnitId = s.StructureUnitId,
                        BranchId = s.BranchId,
                        UserId = s.UserId,                        
                        InsertedDateTime = s.InsertedDateTime,
                        UpdateUserId = s.UpdateUserId,
                        UpdateDateTime = s.UpdateDateTime
                    }).OrderBy(s=>s.JobsheetNo).ToList();

                // The list is serialized to JSON and read back by Json.NET as a DataTable, whose
                // columns take the entity's serialized property names.
                string _RPJSON = JsonConvert.SerializeObject(_JobsheetList.JobsheetLists);
                DataTable dtData = JsonConvert.DeserializeObject<DataTable>(_RPJSON);
                return dtData;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Builds "JBS" plus today's Central European date as yyyyMMdd plus the highest job sheet
        /// id plus one, padded to five digits.
        /// </summary>
        public string GetMaxJobsheetNo()
        {
            try
            {
                // The highest id covers all branches and all dates and does not drop after a
                // delete, so the suffix neither restarts each day nor repeats an earlier one.
                long _TransRecCnt = _dbContext.tblJobSheets.Max(s => (long?)s.JobsheetId) ?? 0;
                string _Incr = Convert.ToString(_TransRecCnt + 1);
                // The date part uses Central European time, so near midnight it can differ from
                // the server's local date.
                string _MainString = "JBS" + TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time").ToString("yyyyMMdd");
                // A highest id of 42 gives the suffix "00043". Once it passes 99999, the "00000"
                // format simply prints more digits, so the number gets longer.
                string _ReturnString = _MainString + Convert.ToInt64(_Incr).ToString("00000");

                return _ReturnString;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        #endregion

        #region "Deletion"
        /// <summary>
        /// Removes the row with this id. If none exists, Remove receives null and throws, so the
        /// result is false, as for any failing save.
        /// </summary>
        public bool DeleteJobsheet(int JobsheetId)
        {
            try
            {
                tblJobSheet _tblJobSheet = _dbContext.tblJobSheets.Find(JobsheetId);
                _dbContext.tblJobSheets.Remove(_tblJobSheet);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Releases the context at most once, and only when called with disposing true; later calls
        /// only set the flag again.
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
            // No finalizer is declared in this class, so suppressing finalization matters only for
            // a derived class that adds one.
            GC.SuppressFinalize(this);
        }
    }
}
