/*
 * Combines a purchase order's id, supplier, date and total with how it was paid, plus the
 * supplier's name, email and mobile number. No validation attributes are applied.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class PaymentModel
    {
        public int PurchaseOrderId { get; set; }
        public int SupplierId { get; set; }
        /// <summary>
        /// The purchase date is kept as a string, unlike the cheque and audit dates, so its format
        /// depends on whatever fills it.
        /// </summary>
        public string PurchaseDate { get; set; }
        public decimal TotalAmount { get; set; }
        public int PaymentMode { get; set; }
        public Nullable<System.DateTime> ChequeDate { get; set; }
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
        /// <summary>
        /// PayMode is a text field separate from the numeric PaymentMode; nothing here keeps the
        /// two in step.
        /// </summary>
        public string PayMode { get; set; }
    }
}
