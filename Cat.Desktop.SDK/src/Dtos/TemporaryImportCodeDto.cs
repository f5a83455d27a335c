using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Temporary import code, read from the TemporaryImportCode catalog.
    /// </summary>
    public class TemporaryImportCodeDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
