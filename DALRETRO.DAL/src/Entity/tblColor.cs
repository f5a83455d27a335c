/*
 * Entity for a color with name, code and remark, scoped to a branch. Its update stamp is
 * LastUpdateUserId, not the UpdateUserId used by most entities here.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public partial class tblColor
    {
        public int ColorId { get; set; }
        public string ColorName { get; set; }
        public string ColorCode { get; set; }
        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> LastUpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
