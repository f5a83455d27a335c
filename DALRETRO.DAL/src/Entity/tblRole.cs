/*
 * Role lookup record with name, active flag and branch id, plus nullable ids and times for who
 * created and last updated it.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblRole
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
