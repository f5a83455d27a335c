using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Code of a simplified procedure, read from the SimplifiedCode catalog.
    /// </summary>
    public class SimplifiedCodeDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
