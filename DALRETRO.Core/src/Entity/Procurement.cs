/*
 * Holds a procurement header for one jobsheet and supplier, with its date, branch and audit ids
 * and times. It carries its detail lines, the supplier's name, and the payment mode and cheque
 * fields.
 */
using System;
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class Procurement
    {
        public int ProcurementId { get; set; }
        public int JobsheetId { get; set; }
        public int SupplierId { get; set; }
        public DateTime ProcurementDate { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        /// <summary>
        /// Each detail line also has its own ProcurementId and ProcurementDate, so these can differ
        /// from the header's values.
        /// </summary>
        public IList<ProcurementDetail> ProcurementDetailLists { get; set; }

        public string SupplierName { get; set; }
        public int PaymentMode { get; set; }
        public Nullable<System.DateTime> ChequeDate { get; set; }
        public string ChequeNumber { get; set; }
        public string BankName { get; set; }
    }
}
