/*
 * Holds a payment against a purchase order: supplier, purchase date, total amount, payment mode
 * and optional cheque fields. It also carries branch and audit ids and times, and the supplier's
 * name, email and mobile next to SupplierId.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Payment
    {
        public int PurchaseOrderId { get; set; }
        public int SupplierId { get; set; }
        public DateTime PurchaseDate { get; set; }
        public decimal TotalAmount { get; set; }
        public int PaymentMode { get; set; }
        /// <summary>
        /// ChequeDate is nullable, and ChequeNumber and BankName are strings, so a payment with no
        /// cheque can leave all three empty.
        /// </summary>
        public System.Nullable<System.DateTime> ChequeDate { get; set; }
        public string ChequeNumber { get; set; }
        public string BankName { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public string SupplierName { get; set; }
        public string EmailId { get; set; }
        public string MobileNo { get; set; }
    }
}
