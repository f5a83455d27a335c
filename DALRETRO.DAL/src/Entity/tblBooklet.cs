/*
 * Entity for a booklet with a number, an optional leaf-number range and an active flag, owned by a
 * branch. The constructor starts its leaf rows and its booking allotments as empty sets, which EF
 * fills when a booklet is loaded.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblBooklet
    {
        public tblBooklet()
        {
            this.tblBookletDetails = new HashSet<tblBookletDetail>();
            this.tblBookingBookletDetails = new HashSet<tblBookingBookletDetail>();
        }
    
        public int BookletId { get; set; }
        public string BookletNo { get; set; }
        /// <summary>
        /// Both range ends are nullable, and nothing here checks that the start is below the end.
        /// </summary>
        public Nullable<int> BookletStartNo { get; set; }
        public Nullable<int> BookletEndNo { get; set; }
        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblBookletDetail> tblBookletDetails { get; set; }
        public virtual ICollection<tblBookingBookletDetail> tblBookingBookletDetails { get; set; }
    }
}
