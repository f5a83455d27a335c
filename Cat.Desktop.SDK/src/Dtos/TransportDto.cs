using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Kind of transport, read from the Transport catalog.
    /// </summary>
    public class TransportDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
