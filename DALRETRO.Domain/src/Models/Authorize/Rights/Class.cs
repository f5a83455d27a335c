using System;

namespace DALRETRO.Domain.Models.Authorize.Rights
{
    /// <summary>
    /// Kind of object that rights are given on.
    /// </summary>
    public class Class : EntityBase
    {
        public string Name { get; set; }
    }
}
