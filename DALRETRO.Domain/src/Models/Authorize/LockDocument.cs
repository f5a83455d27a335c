using System;

namespace DALRETRO.Domain.Models.Authorize
{
    /// <summary>
    /// A document header locked for editing by a session.
    /// </summary>
    public class LockDocument : EntityBase
    {
        public Guid? SessionId { get; set; }
        public Guid? DocHeaderId { get; set; }
    }
}
