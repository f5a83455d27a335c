/*
 * Employee-type lookup record with name, active flag, branch, audit fields and the employees of
 * that type.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblEmployeeType
    {
        public tblEmployeeType()
        {
            // Creating the HashSet here means tblEmployees is never null on a new object, and the
            // same instance added twice is kept once.
            this.tblEmployees = new HashSet<tblEmployee>();
        }
    
        public int EmployeeTypeId { get; set; }
        public string EmployeeTypeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblEmployee> tblEmployees { get; set; }
    }
}
