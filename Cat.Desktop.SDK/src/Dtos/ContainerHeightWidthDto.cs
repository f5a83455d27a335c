using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Container height and width code; both sizes are kept as text.
    /// </summary>
    public class ContainerHeightWidthDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string HeightMillimeters { get; set; }

        public string WidthMillimeters { get; set; }
    }
}
