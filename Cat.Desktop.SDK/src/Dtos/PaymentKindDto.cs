/*
 * Record with ID, Code, Name, three plain bool flags KAZ, RUS and BEL, and BeginDate with a
 * nullable EndDate.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class PaymentKindDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public bool KAZ { get; set; }

        public bool RUS { get; set; }

        public bool BEL { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
