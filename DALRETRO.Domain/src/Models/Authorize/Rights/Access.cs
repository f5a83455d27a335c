using System;

namespace DALRETRO.Domain.Models.Authorize.Rights
{
    /// <summary>
    /// Gives a role access to a kind of object.
    /// </summary>
    public class Access : EntityBase
    {
        public Guid RoleID { get; set; }
        public Guid ClassID { get; set; }
    }
}
