using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Transport mark; its members match TransportMark of the domain by name.
    /// </summary>
    public class TransportMarksDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
