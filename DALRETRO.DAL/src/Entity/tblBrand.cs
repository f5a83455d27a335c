/*
 * Entity for a product brand scoped to a branch, with an active flag and audit stamps. The
 * constructor starts the products collection empty; EF fills it with the products that reference
 * this brand when the brand is loaded.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblBrand
    {
        public tblBrand()
        {
            this.tblProducts = new HashSet<tblProduct>();
        }
    
        public int BrandId { get; set; }
        public string BrandName { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblProduct> tblProducts { get; set; }
    }
}
