/*
 * Reads and writes procurement records through one Entity Framework context that each instance
 * creates in its constructor and releases in Dispose. AddProcurement saves a purchase-order header
 * with a zero total, then each detail line, then rewrites the header total as the sum of the line
 * totals. UpdateProcurement and DeleteProcurement also wrap all their saves in one
 * TransactionScope, so header and lines change together or not at all. Reads project rows straight
 * into Core entity objects, and ProcurementList_Download turns such a list into a DataTable
 * through a JSON round trip. Write methods catch every exception and return false instead of
 * throwing.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;

namespace DALRETRO.DAL
{
    /// <summary>
    /// Every method works on the single _dbContext field, so an instance is unusable once Dispose
    /// has run, and entities one call loads stay tracked for later calls on the same instance.
    /// </summary>
    public class ProcurementDL : IProcurement, IDisposable
    {
        #region For Dispose

        /// <summary>
        /// Created in the constructor and released only by Dispose(true); every query and
        /// SaveChanges in the class runs on this one context.
        /// </summary>
        private DALRETROEntities _dbContext;
        /// <summary>
        /// Set after the first Dispose so that a second call does not dispose the context again.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProcurementDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #endregion

        #region For Procurement
        /// <summary>
        /// AddProcurement
        /// </summary>
        /// <param name="_Procurement"></param>
        /// <returns></returns>
        public bool AddProcurement(Procurement _Procurement)
        {
            // Any exception inside the scope, including a failed SaveChanges, lands in the catch;
            // Complete was not reached, so disposing the scope rolls back every row saved so far.
            try
            {
                // Each SaveChanges below enlists in this ambient transaction, so the header
                // insert, the line inserts and the total update commit only together.
                using (TransactionScope scope = new TransactionScope())
                {
                    #region PurchaseOrder

                    // TotalAmount starts at 0 because the real total is known only after the lines
                    // are summed. Both timestamps are the current time converted to the Central
                    // European zone; if the system does not know that zone id the call throws and
                    // the method returns false.
                    tblPurchaseOrder _tblPurchaseOrder = new tblPurchaseOrder
                    {
                        PurchaseDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                        SupplierId = _Procurement.SupplierId,
                        PaymentMode = _Procurement.PaymentMode,
                        TotalAmount = 0,
                        ChequeDate = _Procurement.ChequeDate,
                        ChequeNumber = _Procurement.ChequeNumber,
                        BankName = _Procurement.BankName,
                        BranchId = _Procurement.BranchId,
                        UserId = _Procurement.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                    };
                    _dbContext.tblPurchaseOrders.Add(_tblPurchaseOrder);
                    // Saved on its own first so that the database assigns PurchaseOrderId, which
                    // each detail row needs as its PurchaseOrderId.
                    _dbContext.SaveChanges();

                    #endregion

                    #region Procurement Detail 

                    // Running sum of the line totals: lines of 10.50 and 4.25 leave it at 14.75,
                    // and an empty detail list leaves it at 0.
                    decimal TotalAmount = 0;
                    int procurementId = _tblPurchaseOrder.PurchaseOrderId;
                    // A null ProcurementDetailLists makes the foreach throw, so the method returns
                    // false and the header insert is rolled back.
                    foreach (var item in _Procurement.ProcurementDetailLists)
                    {
                        // Convert.ToDecimal also accepts a nullable value, and a null one becomes
                        // 0, so such a line adds nothing to the header total.
                        TotalAmount = TotalAmount + Convert.ToDecimal(item.TotalPrice);

                        tblPurchaseOrderDetail _tblPurchaseOrderDetail = new tblPurchaseOrderDetail();
                        _tblPurchaseOrderDetail.PurchaseOrderId = procurementId;
                        _tblPurchaseOrderDetail.ItemId = item.ItemId;
                        _tblPurchaseOrderDetail.ItemPrice = item.ItemPrice;
                        _tblPurchaseOrderDetail.Quantity = item.Quantity;
                        _tblPurchaseOrderDetail.TaxPrice = item.TaxPrice;
                        _tblPurchaseOrderDetail.TotalPrice = item.TotalPrice;
                        _dbContext.tblPurchaseOrderDetails.Add(_tblPurchaseOrderDetail);
                        // One SaveChanges per line, so each line is a separate round trip, all
                        // inside the same transaction.
                        _dbContext.SaveChanges();
                    }
                    #endregion

                    #region Update PurchaseOrder Total Amount
                    // Re-reads the header by its new id; SingleOrDefault throws if two rows match,
                    // and a null result makes the next line throw, both ending in false.
                    tblPurchaseOrder result = _dbContext.tblPurchaseOrders.Where(s => s.PurchaseOrderId == procurementId).SingleOrDefault();
                    result.TotalAmount = TotalAmount;
                    // Third save, so once the transaction commits TotalAmount equals the sum of
                    // the line totals.
                    _dbContext.SaveChanges();
                    #endregion


                    // Without this call, disposing the scope rolls back every save above even
                    // though no exception occurred.
                    scope.Complete();
                    return true;
                }

            }
            catch
            {
                // The exception is discarded, so callers learn only that nothing was saved, not
                // why.
                return false;
            }
        }

        /// <summary>
        /// UpdateProcurement
        /// </summary>
        /// <param name="_Procurement"></param>
        /// <returns></returns>
        public bool UpdateProcurement(Procurement _Procurement)
        {
            try
            {
                // The header edit, the removal of old lines and the insertion of new ones share
                // one transaction, so a failure at any step leaves the stored procurement as it
                // was.
                using (TransactionScope scope = new TransactionScope())
                {
                    #region Procurement Update

                    // Find looks up by primary key and returns null for an unknown id; the next
                    // assignment then throws and the method returns false.
                    tblProcurement _tblProcurement = _dbContext.tblProcurements.Find(_Procurement.ProcurementId);
                    _tblProcurement.JobsheetId = _Procurement.JobsheetId;
                    _tblProcurement.ProcurementDate = _Procurement.ProcurementDate;
                    _tblProcurement.SupplierId = _Procurement.SupplierId;
                    _tblProcurement.BranchId = _Procurement.BranchId;
                    _tblProcurement.UpdateUserId = _Procurement.UpdateUserId;
                    // Only UpdateUserId and UpdateDateTime are written here; UserId and
                    // InsertedDateTime keep their stored values.
                    _tblProcurement.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                    _dbContext.SaveChanges();

                    #endregion
                    #region Procurement Detail Delete

                    // Lines are replaced wholesale rather than matched: all stored lines are
                    // removed and the incoming list inserted as new rows, so line ids change on
                    // every update.
                    List<tblProcurementDetail> _ListProcurementDetails = _dbContext.tblProcurementDetails.Where(s => s.ProcurementId == _Procurement.ProcurementId).ToList();
                    foreach (var detailItem in _ListProcurementDetails)
                    {
                        _dbContext.tblProcurementDetails.Remove(detailItem);
                        _dbContext.SaveChanges();
                    }
                    #endregion
                    #region Procurement Detail Insert

                    // An empty list leaves the procurement with no lines, while a null list throws
                    // and rolls back the whole update, header edit included.
                    foreach (var item in _Procurement.ProcurementDetailLists)
                    {
                        tblProcurementDetail _tblProcurementDetail = new tblProcurementDetail();
                        _tblProcurementDetail.ProcurementId = _Procurement.ProcurementId;
                        _tblProcurementDetail.ItemId = item.ItemId;
                        _tblProcurementDetail.ItemPrice = item.ItemPrice;
                        _tblProcurementDetail.Quantity = item.Quantity;
                        _tblProcurementDetail.TaxPrice = item.TaxPrice;
                        _tblProcurementDetail.TotalPrice = item.TotalPrice;
                        _dbContext.tblProcurementDetails.Add(_tblProcurementDetail);
                        _dbContext.SaveChanges();
                    }
                    #endregion

                    scope.Complete();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// GetProcurement
        /// </summary>
        /// <param name="ProcurementId"></param>
        /// <returns></returns>
        public Procurement GetProcurement(int ProcurementId)
        {
            #region Procurement Details
            // Lines are queried before the header, even for an id that does not exist; they are
            // attached only when the header is found.
            List<ProcurementDetail> ProcurementDetailLists = _dbContext.tblProcurementDetails
               .Where(s => s.ProcurementId == ProcurementId)
               .Select(s => new ProcurementDetail()
               {
                   ProcurementDetailId = s.ProcurementDetailId,
                   ProcurementId = s.ProcurementId,
                   ItemId = s.ItemId,
                   ItemPrice = s.ItemPrice,
                   Quantity = s.Quantity,
                   TaxPrice = s.TaxPrice,
                   TotalPrice = s.TotalPrice,
               }).ToList();
            #endregion

            #region Procurement
            Procurement Procurement = _dbContext.tblProcurements
                .Where(s => s.ProcurementId == ProcurementId)
                .Select(s => new Procurement()
                {
                    ProcurementId = s.ProcurementId,
                    JobsheetId = s.JobsheetId,
                    ProcurementDate = s.ProcurementDate,
                    SupplierId = s.SupplierId,
                    BranchId = s.BranchId,
                }).FirstOrDefault();
            // An unknown id returns null rather than an object with an empty line list.
            if (Procurement != null)
                Procurement.ProcurementDetailLists = ProcurementDetailLists;

            return Procurement;
            #endregion
        }

        /// <summary>
        /// Lists the procurement lines of one branch for a supplier (0 = every supplier) whose
        /// procurement date lies in the range, with the item name, oldest first. DateTime.MinValue
        /// leaves that end of the range open, and the text matches the item name.
        /// </summary>
        public ProcurementDetailList GetProcurementDetailList(string SearchText, int SupplierId, DateTime FromDate, DateTime ToDate, int BranchId)
        {
            // The left join keeps lines whose ItemId has no checklist row, giving them a null
            // ItemName, but any non-empty SearchText drops such lines because the match runs on
            // that name. SupplierId 0 skips the supplier filter.
            var query = from p in _dbContext.tblProcurements
                        join d in _dbContext.tblProcurementDetails on p.ProcurementId equals d.ProcurementId
                        join c in _dbContext.tblCheckListItems on d.ItemId equals c.CheckItemId into cs
                        from c in cs.DefaultIfEmpty()
                        where p.BranchId == BranchId && (SupplierId == 0 || p.SupplierId == SupplierId)
                              && (SearchText == "" || c.CheckListItemName.Contains(SearchText))
                        select new { p, d, ItemName = c.CheckListItemName };

            // Filters are added only when a bound is given, and the whole query still runs as one
            // SQL statement. FromDate keeps its time of day, so a FromDate with a time excludes
            // earlier entries on that day.
            if (FromDate != DateTime.MinValue)
                query = query.Where(x => x.p.ProcurementDate >= FromDate);
            if (ToDate != DateTime.MinValue)
            {
                // The whole of the last day belongs to the range.
                DateTime _ToDate = ToDate.Date.AddDays(1);
                query = query.Where(x => x.p.ProcurementDate < _ToDate);
            }

            ProcurementDetailList _ProcurementDetailList = new ProcurementDetailList();
            // Lines sharing a procurement date are ordered by detail id, which makes the order
            // repeatable.
            _ProcurementDetailList.ProcurementDetailLists = query.Select(x => new ProcurementDetail()
            {
                ProcurementDetailId = x.d.ProcurementDetailId,
                ProcurementId = x.d.ProcurementId,
                ItemId = x.d.ItemId,
                ItemName = x.ItemName,
                ItemPrice = x.d.ItemPrice,
                Quantity = x.d.Quantity,
                TaxId = x.d.TaxId,
                TaxPrice = x.d.TaxPrice,
                TotalPrice = x.d.TotalPrice,
                IsPaid = x.d.IsPaid,
                ProcurementDate = x.p.ProcurementDate
            }).OrderBy(x => x.ProcurementDate).ThenBy(x => x.ProcurementDetailId).ToList();
            return _ProcurementDetailList;
        }
        /// <summary>
        /// ProcurementList_Download
        /// </summary>
        /// <param name="SearchText"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public DataTable ProcurementList_Download(string SearchText, int BranchId)
        {
            ProcumentList lst = new ProcumentList();
            lst.ProcurementLists = _dbContext.tblProcurements
                .Where(s => s.BranchId == BranchId)
                .Select(s => new Procurement
                {
                    ProcurementId = s.ProcurementId,
                    JobsheetId = s.JobsheetId,
                    ProcurementDate = s.ProcurementDate,
                    SupplierId = s.SupplierId,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    UpdateDateTime = s.UpdateDateTime,
                }).ToList();

            // Serializing to JSON and reading it back as a DataTable gives columns named after the
            // serialized properties of Procurement, one row per procurement.
            var dt = JsonConvert.SerializeObject(lst.ProcurementLists);
            return JsonConvert.DeserializeObject<DataTable>(dt);
        }
        #endregion

        #region PaymentMode
        /// <summary>
        /// PaymentModeList
        /// </summary>
        /// <returns></returns>
        public IList<PaymentMode> PaymentModeList()
        {
            // Built in memory on each call rather than read from the database, so each caller gets
            // its own list and may change it.
            List<PaymentMode> Payments = new List<PaymentMode>()
            {
                new PaymentMode{PaymentModeId = 1, PaymentModeName = "Cash"},
                new PaymentMode{PaymentModeId = 2, PaymentModeName = "Cheque"},
                new PaymentMode{PaymentModeId = 3, PaymentModeName = "Online Payment"},
                new PaymentMode{PaymentModeId = 4, PaymentModeName = "Card"},
            };
            return Payments;
        }
        #endregion

        #region DeleteProcurement
        /// <summary>
        /// DeleteProcurement
        /// </summary>
        /// <param name="ProcurementId"></param>
        /// <returns></returns>
        public bool DeleteProcurement(int ProcurementId)
        {
            try
            {
                // Lines are removed before the header, each with its own SaveChanges, so no line
                // still points at the header when it goes; the transaction undoes the line
                // removals if the header removal fails.
                using (TransactionScope scope = new TransactionScope())
                {
                    //Procurement Item Detail
                    List<tblProcurementDetail> _ListProcurementDetails = _dbContext.tblProcurementDetails.Where(s => s.ProcurementId == ProcurementId).ToList();
                    foreach (var detailItem in _ListProcurementDetails)
                    {
                        _dbContext.tblProcurementDetails.Remove(detailItem);
                        _dbContext.SaveChanges();
                    }
                    //Procurement
                    tblProcurement _tblProcurement = _dbContext.tblProcurements.Find(ProcurementId);
                    // For an unknown id Find returns null, Remove then throws, and the method
                    // returns false with nothing deleted.
                    _dbContext.tblProcurements.Remove(_tblProcurement);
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

        #region Dispose

        /// <summary>
        /// Only a call with disposing true releases the context; the flag keeps repeated calls from
        /// disposing it twice.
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
        #endregion
    }
}
