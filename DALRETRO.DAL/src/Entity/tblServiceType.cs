/*
 * Service-type lookup record holding a name, active flag and branch id, together with nullable
 * creator and updater ids and their insert and update times.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblServiceType
    {
        public int ServiceTypeId { get; set; }
        public string ServiceTypeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
