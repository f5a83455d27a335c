/*
 * Forwards procurement operations to a ProcurementDL through IProcurement, returning each result
 * as given. The detail list filters by search text, supplier, a date range and branch. The
 * download receives only search text and branch, so the supplier and date filters do not reach it.
 * A payment mode list is also exposed.
 */
using System;
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;
using DALRETRO.DAL;
using System.Data;

namespace DALRETRO.BAL
{
    public class ProcurementBL
    {
        IProcurement procurement;
        public ProcurementBL()
        {
            // Created per instance; callers cannot inject another IProcurement.
            procurement = new ProcurementDL();
        }

        public bool AddProcurement(Procurement _Procurement)
        {
            return procurement.AddProcurement(_Procurement);
        }

        public bool UpdateProcurement(Procurement _Procurement)
        {
            return procurement.UpdateProcurement(_Procurement);
        }

        public Procurement GetProcurement(int ProcurementId)
        {
            return procurement.GetProcurement(ProcurementId);
        }

        /// <summary>
        /// The DateTime values are passed on untouched; any time-of-day part is left for the data
        /// layer to treat.
        /// </summary>
        public ProcurementDetailList GetProcurementDetailList(string SearchText, int SupplierId, DateTime FromDate, DateTime ToDate, int BranchId)
        {
            return procurement.GetProcurementDetailList(SearchText, SupplierId, FromDate, ToDate, BranchId);
        }

        /// <summary>
        /// Only search text and branch are forwarded here, not the supplier or dates used by
        /// GetProcurementDetailList.
        /// </summary>
        public DataTable ProcurementList_Download(string SearchText, int BranchId)
        {
            return procurement.ProcurementList_Download(SearchText, BranchId);
        }

        public bool DeleteProcurement(int ProcurementId)
        {
            return procurement.DeleteProcurement(ProcurementId);
        }
        /// <summary>
        /// Takes no branch or search argument and returns an IList of PaymentMode.
        /// </summary>
        public IList<PaymentMode> PaymentModeList()
        {
            return procurement.PaymentModeList();
        }
    }
}
