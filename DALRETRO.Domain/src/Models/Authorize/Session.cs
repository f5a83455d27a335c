using System;

namespace DALRETRO.Domain.Models.Authorize
{
    /// <summary>
    /// A logged-in user's session, bound to the SQL Server connection (@@spid) that opened it.
    /// </summary>
    public class Session : EntityBase
    {
        public int? Spid { get; set; }
        public Guid? UserId { get; set; }
    }
}
