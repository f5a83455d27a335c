/*
 * Product record tied to a category, brand and supplier. It has codes, a contract number,
 * description, prices, reorder settings, active flag, branch and audit fields.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblProduct
    {
        public int ProductId { get; set; }
        /// <summary>
        /// CategoryId, BrandId and SupplierId are required ints matching the three references at
        /// the end of the class.
        /// </summary>
        public int CategoryId { get; set; }
        public int BrandId { get; set; }
        public int SupplierId { get; set; }
        public string ContractNumber { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string Description { get; set; }
        public Nullable<decimal> ProductPrice { get; set; }
        /// <summary>
        /// IsReorder is a plain bool, while ReorderQuantity and MinimumStock are nullable decimals,
        /// so a product may have no stock limits set.
        /// </summary>
        public bool IsReorder { get; set; }
        public Nullable<decimal> ReorderQuantity { get; set; }
        public Nullable<decimal> MinimumStock { get; set; }
        public Nullable<decimal> SalePrice { get; set; }
        public Nullable<decimal> PurchasePrice { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual tblBrand tblBrand { get; set; }
        public virtual tblCategory tblCategory { get; set; }
        public virtual tblSupplier tblSupplier { get; set; }
    }
}
