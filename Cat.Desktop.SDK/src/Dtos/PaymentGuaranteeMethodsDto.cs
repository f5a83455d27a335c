using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Way of guaranteeing payment, read from the PaymentGuaranteeMethods catalog.
    /// </summary>
    public class PaymentGuaranteeMethodsDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
