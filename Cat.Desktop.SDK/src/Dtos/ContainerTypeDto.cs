/*
 * Holds one row of the ContainerType table as ContainerTypeCatalog reads it.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Container type.
    /// </summary>
    public class ContainerTypeDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }
    }
}
