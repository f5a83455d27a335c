/*
 * Login account tied to one employee, role and branch, with credentials, active and login-active
 * flags, and timestamps.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblUser
    {
        public int UserId { get; set; }
        public int EmployeeId { get; set; }
        public int RoleId { get; set; }
        public int BranchId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsActive { get; set; }
        public bool IsLoginActive { get; set; }
        /// <summary>
        /// InsertedDateTime is required here, unlike the nullable insert times in most other
        /// records.
        /// </summary>
        public System.DateTime InsertedDateTime { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
