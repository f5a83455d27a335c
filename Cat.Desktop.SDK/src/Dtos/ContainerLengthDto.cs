using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Container length code; the length is kept as text.
    /// </summary>
    public class ContainerLengthDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string LengthMillimeters { get; set; }
    }
}
