/*
 * Holds a product: its category, brand and supplier ids, contract number, code, name, description,
 * prices, reorder settings, branch, active flag and audit fields, plus the supplier's name.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Product
    {
        public int ProductId { get; set; }
        public int CategoryId { get; set; }
        public int BrandId { get; set; }
        public int SupplierId { get; set; }
        public string ContractNumber { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ProductPrice, SalePrice and PurchasePrice are each nullable, so any of them may be
        /// missing.
        /// </summary>
        public Nullable<decimal> ProductPrice { get; set; }
        /// <summary>
        /// IsReorder is a plain flag kept apart from ReorderQuantity and MinimumStock. Those two
        /// are nullable and may be empty whatever the flag says.
        /// </summary>
        public bool IsReorder { get; set; }
        public Nullable<decimal> ReorderQuantity { get; set; }
        public Nullable<decimal> MinimumStock { get; set; }
        public Nullable<decimal> SalePrice { get; set; }
        public Nullable<decimal> PurchasePrice { get; set; }
        public int BranchId { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public string SupplierName { get; set; }
    }
}
