/*
 * Department record: name, active flag, branch, audit fields and the employees linked to it.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblDepartment
    {
        public tblDepartment()
        {
            // An empty HashSet keeps tblEmployees non-null on new objects, and adding the same
            // instance twice stores it once.
            this.tblEmployees = new HashSet<tblEmployee>();
        }
    
        public int DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblEmployee> tblEmployees { get; set; }
    }
}
