using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Administrative-territorial unit code, read from the Soato catalog.
    /// </summary>
    public class SoatoDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
