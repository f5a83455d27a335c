using System;

namespace DALRETRO.Domain.Models.Authorize.Rights
{
    /// <summary>
    /// Allows a role an action.
    /// </summary>
    public class ActionLink : EntityBase
    {
        public Guid RoleID { get; set; }
        public Guid ActionID { get; set; }
    }
}
