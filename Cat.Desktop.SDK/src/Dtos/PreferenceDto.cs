/*
 * Holds Code, Name, an int Vid, plain bool flags KAZ, RUS and BEL, a validity range, two optional
 * strings and a ViewOrder integer.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class PreferenceDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public int Vid { get; set; }

        public bool KAZ { get; set; }

        public bool RUS { get; set; }
        
        public bool BEL { get; set; }

        /// <summary>
        /// Koef is a double, not a decimal like the rates in RateSborDto.
        /// </summary>
        public double Koef { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
        public string? PaymentSpecific { get; set; }
        public string? Specific { get; set; }
        public int ViewOrder { get; set; }
    }
}
