/*
 * Entity for one leaf of a booklet, with its own used and active flags and audit stamps; the
 * navigation property leads back to the owning booklet through BookletId.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public partial class tblBookletDetail
    {
        public int BookletDetailId { get; set; }
        public int BookletId { get; set; }
        public int BookletLeafNo { get; set; }
        public bool IsUsed { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual tblBooklet tblBooklet { get; set; }
    }
}
