/*
 * Declares a disposable contract for procurements. It has bool-returning writes, read and delete
 * by id, a filtered detail list, DataTable export and a payment-mode lookup.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;
    public interface IProcurement : IDisposable
    {
        #region Procurement

        bool AddProcurement(Procurement _Procurement);

        bool UpdateProcurement(Procurement _Procurement);

        Procurement GetProcurement(int ProcurementId);

        /// <summary>
        /// Filters by text, supplier, a FromDate to ToDate range and branch; the three ints can be
        /// swapped silently, and so can the two dates.
        /// </summary>
        ProcurementDetailList GetProcurementDetailList(string SearchText, int SupplierId, DateTime FromDate, DateTime ToDate, int BranchId);

        /// <summary>
        /// Export takes only text and branch, with no supplier or date filters.
        /// </summary>
        DataTable ProcurementList_Download(string SearchText, int BranchId);

        bool DeleteProcurement(int ProcurementId);

        IList<PaymentMode> PaymentModeList();

        #endregion
    }
}
