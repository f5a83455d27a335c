/*
 * Same shape as PaymentKindDto plus a Payable flag; all four flags are plain bools, and only
 * EndDate may be null.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class PaymentSpecificDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public bool Payable { get; set; }

        public bool KAZ { get; set; }

        public bool RUS { get; set; }
        
        public bool BEL { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
