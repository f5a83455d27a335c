using System;

namespace DALRETRO.Domain.Mapping
{
    /// <summary>
    /// Settings of the AutoMapper profile: the language stamped on every localized *Value row.
    /// </summary>
    public class MappingOptions
    {
        public Guid DefaultLanguageId { get; set; }
    }
}
