using System;

namespace DALRETRO.Domain.Models.Authorize
{
    /// <summary>
    /// Links a user to a role.
    /// </summary>
    public class RoleLink : EntityBase
    {
        public Guid UserID { get; set; }
        public Guid RoleID { get; set; }

        public virtual User User { get; set; }
        public virtual Role Role { get; set; }
    }
}
