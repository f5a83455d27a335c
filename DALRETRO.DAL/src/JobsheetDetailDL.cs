/*
 * Stores job sheet details, the work records entered against a job sheet, together with their
 * requested products, and for each requested product it also creates a procurement with one
 * procurement line. Add, update and delete run inside a TransactionScope: each step saves at once
 * so generated ids can be read, and the scope rolls every step back unless it is completed at the
 * end. Reads return a detail with its products, a searchable list, a header through
 * JobsheetDL.JobsheetHeaders, or a DataTable export. Errors become false or null.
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
    /// One context per instance, created in the constructor and released by Dispose, serves every
    /// method; each SaveChanges inside a scope runs within that ambient transaction.
    /// </summary>
    public class JobsheetDetailDL : IJobsheetDetail, IDisposable
    {
        private DALRETROEntities _dbContext;
        private bool disposed = false;
        public JobsheetDetailDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #region "RecordEntry/Delete"
        /// <summary>
        /// Inserts the detail, then for each product one request row, one procurement and one
        /// procurement line. With two products that makes one detail, two requests, two
        /// procurements and two lines, committed together or not at all. Exceptions are written to
        /// the console and give false.
        /// </summary>
        public bool AddJobsheetDetail(JobsheetDetail _JobsheetDetail)
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // Each timestamp is read from the clock when its row is built, so rows saved
                    // in one call can carry slightly different times.
                    tblJobsheetDetail _tblJobsheetDetail = new tblJobsheetDetail
                    {
                        JobsheetId = _JobsheetDetail.JobsheetId,
                        IssueDate = _JobsheetDetail.IssueDate,
                        IssueTime = _JobsheetDetail.IssueTime,
                        OutDate = _JobsheetDetail.OutDate,
                        OutTime = _JobsheetDetail.OutTime,
                        WorkingHours = _JobsheetDetail.WorkingHours,
                        CauseofFailure = _JobsheetDetail.CauseofFailure,
                        Diagnostic = _JobsheetDetail.Diagnostic,
                        TroubleShooting = _JobsheetDetail.TroubleShooting,
                        Note = _JobsheetDetail.Note,
                        LocationofTroubleshooting = _JobsheetDetail.LocationofTroubleshooting,
                        BranchId = _JobsheetDetail.BranchId,
                        UserId = _JobsheetDetail.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                    };
                    _dbContext.tblJobsheetDetails.Add(_tblJobsheetDetail);
                    _dbContext.SaveChanges();
                    // SaveChanges has already written the detail, so the key generated by the
                    // database is now on the entity and is copied to each request below.
                    int JobsheetDetailId = _tblJobsheetDetail.JobsheetDetailId;

                    // A null product list throws here and rolls the whole insert back; an empty
                    // list saves only the detail.
                    foreach (var item in _JobsheetDetail.JobsheetProductLists)
                    {
                        tblJobsheetProductRequest _tblJobsheetProductRequest = new tblJobsheetProductRequest
                        {
                            JobsheetDetailId = JobsheetDetailId,
                            JobsheetId = _JobsheetDetail.JobsheetId,
                            ProductId = item.ProductId,
                            ProductPrice = item.ProductPrice,
                            Quantity = item.Quantity,
                            TaxId = item.TaxId,
                            TaxPrice = item.TaxPrice,
                            ProductAmount = item.ProductAmount,
                            UserId = _JobsheetDetail.UserId,
                            InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                        };
                        _dbContext.tblJobsheetProductRequests.Add(_tblJobsheetProductRequest);
                        _dbContext.SaveChanges();

                        // The supplier is looked up in tblCheckListItems by a CheckItemId equal to
                        // the product id. No match gives null and the next statement throws; more
                        // than one match makes SingleOrDefault throw. Either way the transaction
                        // rolls back and the method returns false.
                        tblCheckListItem GetSupplierId = _dbContext.tblCheckListItems.Where(s => s.CheckItemId == item.ProductId).SingleOrDefault();

                        // Each product gets its own procurement header, dated now, for the
                        // detail's job sheet and branch.
                        tblProcurement _tblProcurement = new tblProcurement
                        {
                            JobsheetId = _JobsheetDetail.JobsheetId,
                            SupplierId = GetSupplierId.SupplierId,
                            ProcurementDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                            BranchId = _JobsheetDetail.BranchId,
                            UserId = _JobsheetDetail.UserId,
                            InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                        };
                        _dbContext.tblProcurements.Add(_tblProcurement);
                        _dbContext.SaveChanges();
                        int ProcurementId = _tblProcurement.ProcurementId;

                        // The line copies quantity, price, tax and amount from the request item,
                        // converted to the procurement column types, and starts unpaid.
                        tblProcurementDetail _tblProcurementDetail = new tblProcurementDetail
                        {
                            ProcurementId = ProcurementId,
                            ItemId = item.ProductId,
                            Quantity = item.Quantity,
                            ItemPrice = Convert.ToDecimal(item.ProductPrice),
                            TaxId = Convert.ToInt32(item.TaxId),
                            TaxPrice = Convert.ToDecimal(item.TaxPrice),
                            TotalPrice = Convert.ToDecimal(item.ProductAmount),
                            IsPaid = false
                        };
                        _dbContext.tblProcurementDetails.Add(_tblProcurementDetail);
                        _dbContext.SaveChanges();
                    }

                    // Complete must come before return: leaving the using block without it,
                    // including through an exception, disposes the scope and rolls back every
                    // SaveChanges above.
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
        /// Overwrites the detail, replaces all of its product requests with the posted list, and
        /// adds a new procurement and line for each posted product. Procurements saved by earlier
        /// calls are not touched, so each save adds more of them. Any exception rolls everything
        /// back and gives false, without logging.
        /// </summary>
        public bool UpdateJobsheetDetail(JobsheetDetail _JobsheetDetail)
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // When no row has this id, Find returns null and the next line throws.
                    tblJobsheetDetail _tblJobsheetDetail = _dbContext.tblJobsheetDetails.Find(_JobsheetDetail.JobsheetDetailId);
                    _tblJobsheetDetail.JobsheetDetailId = _JobsheetDetail.JobsheetDetailId;
                    _tblJobsheetDetail.JobsheetId = _JobsheetDetail.JobsheetId;
                    _tblJobsheetDetail.IssueDate = _JobsheetDetail.IssueDate;
                    _tblJobsheetDetail.IssueTime = _JobsheetDetail.IssueTime;
                    _tblJobsheetDetail.OutDate = _JobsheetDetail.OutDate;
                    _tblJobsheetDetail.OutTime = _JobsheetDetail.OutTime;
                    _tblJobsheetDetail.WorkingHours = _JobsheetDetail.WorkingHours;
                    _tblJobsheetDetail.CauseofFailure = _JobsheetDetail.CauseofFailure;
                    _tblJobsheetDetail.Diagnostic = _JobsheetDetail.Diagnostic;
                    _tblJobsheetDetail.TroubleShooting = _JobsheetDetail.TroubleShooting;
                    _tblJobsheetDetail.Note = _JobsheetDetail.Note;
                    _tblJobsheetDetail.LocationofTroubleshooting = _JobsheetDetail.LocationofTroubleshooting;
                    _tblJobsheetDetail.BranchId = _JobsheetDetail.BranchId;
                    // UserId and InsertedDateTime keep their first values; only the update pair
                    // records this change.
                    _tblJobsheetDetail.UpdateUserId = _JobsheetDetail.UpdateUserId;
                    _tblJobsheetDetail.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                    _dbContext.SaveChanges();

                    // Existing requests are deleted before the posted ones are inserted, so the
                    // stored set ends up equal to the posted list instead of merged with it.
                    List<tblJobsheetProductRequest> _tblJobsheetProductRequestList = _dbContext.tblJobsheetProductRequests.Where(s => s.JobsheetDetailId == _JobsheetDetail.JobsheetDetailId).ToList();

                    foreach (var item in _tblJobsheetProductRequestList)
                    {
                        _dbContext.tblJobsheetProductRequests.Remove(item);
                        _dbContext.SaveChanges();
                    }

                    foreach (var item in _JobsheetDetail.JobsheetProductLists)
                    {
                        // The new request rows keep only product and quantity; unlike on insert,
                        // price, tax and amount are not written to them.
                        tblJobsheetProductRequest _tblJobsheetProductRequest = new tblJobsheetProductRequest
                        {
                            JobsheetDetailId = _JobsheetDetail.JobsheetDetailId,
                            JobsheetId = _JobsheetDetail.JobsheetId,
                            ProductId = item.ProductId,
                            Quantity = item.Quantity,
                            UserId = _JobsheetDetail.UserId,
                            InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                        };
                        _dbContext.tblJobsheetProductRequests.Add(_tblJobsheetProductRequest);
                        _dbContext.SaveChanges();

                        // Here supplier and price come from tblProducts by ProductId, not from
                        // tblCheckListItems as on insert. A missing product gives null and the
                        // statement below throws; duplicates make SingleOrDefault throw.
                        tblProduct GetProduct = _dbContext.tblProducts.Where(s => s.ProductId == item.ProductId).SingleOrDefault();

                        tblProcurement _tblProcurement = new tblProcurement
                        {
                            JobsheetId = _JobsheetDetail.JobsheetId,
                            SupplierId = GetProduct.SupplierId,
                            ProcurementDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                            BranchId = _JobsheetDetail.BranchId,
                            UserId = _JobsheetDetail.UserId,
                            InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                        };
                        _dbContext.tblProcurements.Add(_tblProcurement);
                        _dbContext.SaveChanges();
                        int ProcurementId = _tblProcurement.ProcurementId;

                        // ItemPrice is the product's stored purchase price, while tax and total
                        // still come from the posted item.
                        tblProcurementDetail _tblProcurementDetail = new tblProcurementDetail
                        {
                            ProcurementId = ProcurementId,
                            ItemId = item.ProductId,
                            Quantity = item.Quantity,
                            ItemPrice = Convert.ToDecimal(GetProduct.PurchasePrice),
                            TaxId = Convert.ToInt32(item.TaxId),
                            TaxPrice = Convert.ToDecimal(item.TaxPrice),
                            TotalPrice = Convert.ToDecimal(item.ProductAmount),
                            IsPaid = false
                        };
                        _dbContext.tblProcurementDetails.Add(_tblProcurementDetail);
                        _dbContext.SaveChanges();
                    }

                    // As on insert, completing the scope is what commits the deletes and inserts
                    // together.
                    scope.Complete();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region "View"
        /// <summary>
        /// Loads the product requests first in their own query, then the detail. Null is returned
        /// when the detail is absent, though the product query has already run. The result carries
        /// no JobsheetDetailId, and each product holds only ids and quantity.
        /// </summary>
        public JobsheetDetail GetJobsheetDetail(int JobsheetDetailId)
        {
            JobsheetProductList _JobsheetProductList = new JobsheetProductList();
            _JobsheetProductList.JobsheetProductLists = _dbContext.tblJobsheetProductRequests.Where(s => s.JobsheetDetailId == JobsheetDetailId)
                                                        .Select(s => new JobsheetProduct
                                                        {
                                                            JobsheetDetailId = s.JobsheetDetailId,
                                                            JobsheetId = s.JobsheetId,
                                                            ProductId = s.ProductId,
                                                            Quantity = s.Quantity
                                                        }).ToList();
            // AsEnumerable moves the projection into memory, where the product list loaded above
            // can be attached to the result.
            return _dbContext.tblJobsheetDetails.Where(s => s.JobsheetDetailId == JobsheetDetailId).AsEnumerable().Select(s => new JobsheetDetail
            {
                JobsheetId = s.JobsheetId,
                IssueDate = s.IssueDate,
                IssueTime = s.IssueTime,
                OutDate = s.OutDate,
                OutTime = s.OutTime,
                WorkingHours = s.WorkingHours,
                CauseofFailure = s.CauseofFailure,
                Diagnostic = s.Diagnostic,
                TroubleShooting = s.TroubleShooting,
                Note = s.Note,
                LocationofTroubleshooting = s.LocationofTroubleshooting,
                BranchId = s.BranchId,
                UserId = s.UserId,
                JobsheetProductLists = _JobsheetProductList.JobsheetProductLists
            }).FirstOrDefault();
        }
        /// <summary>
        /// Lists the job sheet details of one branch whose job sheet number, vehicle number or
        /// technician name contains the text, with those names, newest issue first.
        /// </summary>
        public JobsheetDetailList GetJobsheetDetailList(string SearchText, int BranchId)
        {
            JobsheetDetailList _JobsheetDetailList = new JobsheetDetailList();
            // The job sheet join is an inner join, so a detail whose job sheet is missing is left
            // out; vehicle and technician are left joins. The branch filter uses the detail's own
            // BranchId. The query, sort included, runs in the database: newest IssueDate first,
            // and for equal dates the higher JobsheetDetailId first.
            _JobsheetDetailList.JobsheetDetailLists = (from s in _dbContext.tblJobsheetDetails
                                                       join j in _dbContext.tblJobSheets on s.JobsheetId equals j.JobsheetId
                                                       join v in _dbContext.tblVehicles on j.VehicleId equals v.VehicleId into vs
                                                       from v in vs.DefaultIfEmpty()
                                                       join t in _dbContext.tblEmployees on j.TechnicianId equals t.EmployeeId into ts
                                                       from t in ts.DefaultIfEmpty()
                                                       where s.BranchId == BranchId && (j.JobsheetNo.Contains(SearchText) || v.VehicleNo.Contains(SearchText)
                                                             || (t.FirstName + " " + t.LastName).Contains(SearchText))
                                                       select new JobsheetDetail
                                                       {
                                                           JobsheetDetailId = s.JobsheetDetailId,
                                                           JobsheetId = s.JobsheetId,
                                                           IssueDate = s.IssueDate,
                                                           IssueTime = s.IssueTime,
                                                           OutDate = s.OutDate,
                                                           OutTime = s.OutTime,
                                                           CauseofFailure = s.CauseofFailure,
                                                           Diagnostic = s.Diagnostic,
                                                           LocationofTroubleshooting = s.LocationofTroubleshooting,
                                                           Note = s.Note,
                                                           TroubleShooting = s.TroubleShooting,
                                                           WorkingHours = s.WorkingHours,
                                                           IsOut = s.IsOut,
                                                           BranchId = s.BranchId,
                                                           UserId = s.UserId,
                                                           JobsheetNo = j.JobsheetNo,
                                                           VehicleNo = v.VehicleNo,
                                                           TechnicianName = t.FirstName + " " + t.LastName
                                                       }).OrderByDescending(s => s.IssueDate).ThenByDescending(s => s.JobsheetDetailId).ToList();
            return _JobsheetDetailList;
        }

        /// <summary>
        /// Returns the header of the job sheet that a detail belongs to, with its display names, or
        /// null when no job sheet has this id.
        /// </summary>
        public Jobsheet GetJobSheetDetails(int JobSheetId)
        {
            // Shares the header query with JobsheetDL, so both classes show the same display
            // names.
            return JobsheetDL.JobsheetHeaders(_dbContext, _dbContext.tblJobSheets.Where(s => s.JobsheetId == JobSheetId)).FirstOrDefault();
        }
        /// <summary>
        /// Exports every detail of the branch, with the audit columns, as a DataTable in the order
        /// the database returns them; the list passes through JSON so Json.NET builds the columns
        /// from the serialized property names. Errors are written to the console and give null.
        /// </summary>
        public DataTable JobsheetDetailList_Download(string SearchText, int BranchId)
        {
            try
            {
                JobsheetDetailList _JobsheetDetailList = new JobsheetDetailList();
                _JobsheetDetailList.JobsheetDetailLists = _dbContext.tblJobsheetDetails.Where(s => s.BranchId == BranchId)
                                                          .Select(s => new JobsheetDetail
                                                          {
                                                              JobsheetDetailId = s.JobsheetDetailId,
                                                              JobsheetId = s.JobsheetId,
                                                              IssueDate = s.IssueDate,
                                                              IssueTime = s.IssueTime,
                                                              OutDate = s.OutDate,
                                                              OutTime = s.OutTime,
                                                              CauseofFailure = s.CauseofFailure,
                                                              Diagnostic = s.Diagnostic,
                                                              LocationofTroubleshooting = s.LocationofTroubleshooting,
                                                              Note = s.Note,
                                                              TroubleShooting = s.TroubleShooting,
                                                              WorkingHours = s.WorkingHours,
                                                              BranchId = s.BranchId,
                                                              UserId = s.UserId,
                                                              InsertedDateTime = s.InsertedDateTime,
                                                              UpdateUserId = s.UpdateUserId,
                                                              UpdateDateTime= s.UpdateDateTime
                                                          }).ToList();

                string _RPJSON = JsonConvert.SerializeObject(_JobsheetDetailList.JobsheetDetailLists);
                DataTable dtData = JsonConvert.DeserializeObject<DataTable>(_RPJSON);
                return dtData;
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
        /// Deletes the detail's product requests first and the detail last, inside one scope, so a
        /// failure part way restores the requests already removed. When no detail has the id,
        /// Remove receives null and throws, which also rolls back and gives false. Procurements
        /// created for the detail remain.
        /// </summary>
        public bool DeleteJobsheetDetail(int JobsheetDetailId)
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    List<tblJobsheetProductRequest> _tblJobsheetProductRequestList = _dbContext.tblJobsheetProductRequests.Where(s => s.JobsheetDetailId == JobsheetDetailId).ToList();

                    foreach (var item in _tblJobsheetProductRequestList)
                    {
                        _dbContext.tblJobsheetProductRequests.Remove(item);
                        _dbContext.SaveChanges();
                    }

                    tblJobsheetDetail _tblJobsheetDetail = _dbContext.tblJobsheetDetails.Find(JobsheetDetailId);
                    _dbContext.tblJobsheetDetails.Remove(_tblJobsheetDetail);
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
        #endregion

        /// <summary>
        /// Disposes the context at most once; with disposing false nothing is released.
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
            GC.SuppressFinalize(this);
        }
    }
}
