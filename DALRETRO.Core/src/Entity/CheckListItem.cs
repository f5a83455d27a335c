/*
 * Holds one checklist item as a product record. It carries category, brand and supplier ids,
 * contract number, product code, name and description, several prices, reorder settings, an active
 * flag, branch and audit fields, and a supplier name for display. It has no behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class CheckListItem
    {
        public int CheckItemId
        {
            get;
            set;
        }
        public int CategoryId
        {
            get;
            set;
        }
        public int BrandId
        {
            get;
            set;
        }
        public int SupplierId
        {
            get;
            set;
        }
        public string ContractNumber
        {
            get;
            set;
        }
        public string ProductCode
        {
            get;
            set;
        }
        public string CheckListItemName
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// ProductPrice and PurchasePrice are required decimals that default to 0, while SalePrice
        /// is nullable; no relation among the three is computed here.
        /// </summary>
        public decimal ProductPrice
        {
            get;
            set;
        }
        /// <summary>
        /// IsReorder is separate from the nullable ReorderQuantity and MinimumStock, and nothing
        /// requires those to be set when IsReorder is true.
        /// </summary>
        public bool IsReorder
        {
            get;
            set;
        }
        public decimal? ReorderQuantity
        {
            get;
            set;
        }
        public decimal? MinimumStock
        {
            get;
            set;
        }
        public decimal? SalePrice
        {
            get;
            set;
        }
        public decimal PurchasePrice
        {
            get;
            set;
        }
        public bool IsActive
        {
            get;
            set;
        }
        public int BranchId
        {
            get;
            set;
        }
        public int? UserId
        {
            get;
            set;
        }
        public DateTime? InsertedDateTime
        {
            get;
            set;
        }
        public int? UpdateUserId
        {
            get;
            set;
        }
        public DateTime? UpdateDateTime
        {
            get;
            set;
        }
        /// <summary>
        /// SupplierName is filled apart from SupplierId and is not kept in step with it.
        /// </summary>
        public string SupplierName
        {
            get;
            set;
        }
    }

    
}
