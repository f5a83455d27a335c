/*
 * Rate record with two decimal taxes, TaxAdvalor and TaxSpecific, which keep exact base-10 values,
 * plus text fields and an optional TaxCurrencyId.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class RateSborDto
    {
        public string? Comment { get; set; }

        public decimal TaxAdvalor { get; set; }

        public decimal TaxSpecific { get; set; }

        public string CurLat { get; set; }

        public string ShotName { get; set; }

        public string Description { get; set; }


        public Guid? TaxCurrencyId { get; set; }

        public string CData { get; set; }

       }
}
