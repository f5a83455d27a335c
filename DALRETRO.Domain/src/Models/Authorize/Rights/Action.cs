using System;

namespace DALRETRO.Domain.Models.Authorize.Rights
{
    /// <summary>
    /// Action on a kind of object that a role may be allowed.
    /// </summary>
    public class Action : EntityBase
    {
        public Guid ClassID { get; set; }
        public string Name { get; set; }
    }
}
