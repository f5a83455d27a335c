/*
 * Record whose KAZ, RUS, BEL, ARM and KGZ flags are bool?, each with three states (true, false or
 * null), unlike the plain bools in PaymentKindDto; PaymentType is an int.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class PaymentCodeDto
    {
        public Guid ID { get; set; }

        public string? Code { get; set; }

        public string? Name { get; set; }

        public bool? KAZ { get; set; }

        public bool? RUS { get; set; }
        
        public bool? BEL { get; set; }

        public int PaymentType { get; set; }
        
        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
        
        public bool? ARM { get; set; }

        public bool? KGZ { get; set; }
    }
}
