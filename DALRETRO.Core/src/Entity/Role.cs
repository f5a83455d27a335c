using System;

namespace DALRETRO.Core.Entity
{
    /// <summary>
    /// User role, scoped to one branch; User.RoleId points here.
    /// </summary>
    public class Role
    {
        /// <summary>
        /// Role id of the transport (car) manager, who receives new booking requests and approves
        /// them; the login sends this role to the car-manager dashboard.
        /// </summary>
        public const int TransportMgr = 5;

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
