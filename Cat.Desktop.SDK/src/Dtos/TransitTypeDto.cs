using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Transit type, read from the TransitType catalog.
    /// </summary>
    public class TransitTypeDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
