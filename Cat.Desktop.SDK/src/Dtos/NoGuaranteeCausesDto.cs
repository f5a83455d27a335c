using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Reason for not giving a payment guarantee, read from the NoGuaranteeCauses catalog.
    /// </summary>
    public class NoGuaranteeCausesDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
