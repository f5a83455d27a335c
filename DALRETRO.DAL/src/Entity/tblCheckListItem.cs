/*
 * Entity for an item that can appear on booking checklists and interventions. It carries
 * product-style data: category, brand and supplier ids, codes, prices and reorder settings. The
 * constructor starts both collections empty so checklist and intervention rows can be attached
 * before saving.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblCheckListItem
    {
        public tblCheckListItem()
        {
            this.tblBookingCheckLists = new HashSet<tblBookingCheckList>();
            this.tblInterventionItems = new HashSet<tblInterventionItem>();
        }
    
        /// <summary>
        /// The key is CheckItemId, while tblBookingCheckList calls the same value CheckListItemId.
        /// </summary>
        public int CheckItemId { get; set; }
        public int CategoryId { get; set; }
        public int BrandId { get; set; }
        public int SupplierId { get; set; }
        public string ContractNumber { get; set; }
        public string ProductCode { get; set; }
        public string CheckListItemName { get; set; }
        public string Description { get; set; }
        public decimal ProductPrice { get; set; }
        /// <summary>
        /// ReorderQuantity and MinimumStock stay nullable even when IsReorder is true; nothing here
        /// ties them together.
        /// </summary>
        public bool IsReorder { get; set; }
        public Nullable<decimal> ReorderQuantity { get; set; }
        public Nullable<decimal> MinimumStock { get; set; }
        public Nullable<decimal> SalePrice { get; set; }
        public decimal PurchasePrice { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual ICollection<tblBookingCheckList> tblBookingCheckLists { get; set; }
        public virtual ICollection<tblInterventionItem> tblInterventionItems { get; set; }
    }
}
