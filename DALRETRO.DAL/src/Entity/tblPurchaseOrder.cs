/*
 * Purchase order to a supplier with date, total, payment mode, cheque details, branch, audit
 * fields and its detail lines.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblPurchaseOrder
    {
        public tblPurchaseOrder()
        {
            this.tblPurchaseOrderDetails = new HashSet<tblPurchaseOrderDetail>();
        }
    
        public int PurchaseOrderId { get; set; }
        public int SupplierId { get; set; }
        public System.DateTime PurchaseDate { get; set; }
        /// <summary>
        /// TotalAmount is not derived from the detail lines here; it holds whatever is assigned.
        /// </summary>
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// PaymentMode is a plain int. The cheque date, number and bank name are optional and can
        /// stay empty.
        /// </summary>
        public int PaymentMode { get; set; }
        public Nullable<System.DateTime> ChequeDate { get; set; }
        public string ChequeNumber { get; set; }
        public string BankName { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual ICollection<tblPurchaseOrderDetail> tblPurchaseOrderDetails { get; set; }
    }
}
