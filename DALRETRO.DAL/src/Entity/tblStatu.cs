/*
 * Status lookup with a name and a code string, an active flag, a branch id, and nullable creator
 * and updater ids with their times.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblStatu
    {
        public int StatusId { get; set; }
        public string StatusName { get; set; }
        public string StatusCode { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
