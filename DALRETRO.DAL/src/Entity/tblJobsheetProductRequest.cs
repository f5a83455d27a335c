/*
 * Request for a quantity of one product on a job sheet detail, with price, tax and amount fields.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblJobsheetProductRequest
    {
        public int JobsheetProductRequestId { get; set; }
        public int JobsheetDetailId { get; set; }
        /// <summary>
        /// JobsheetId is stored next to JobsheetDetailId, so the row links directly to both the
        /// sheet and the detail entry.
        /// </summary>
        public int JobsheetId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
        public Nullable<decimal> ProductPrice { get; set; }
        public Nullable<int> TaxId { get; set; }
        public Nullable<decimal> TaxPrice { get; set; }
        /// <summary>
        /// No code here computes ProductAmount; it keeps whatever is assigned.
        /// </summary>
        public Nullable<decimal> ProductAmount { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual tblJobSheet tblJobSheet { get; set; }
        public virtual tblJobsheetDetail tblJobsheetDetail { get; set; }
    }
}
