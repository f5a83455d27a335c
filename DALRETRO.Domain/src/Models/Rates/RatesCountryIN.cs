using System;

namespace DALRETRO.Domain.Models.Rates
{
    /// <summary>
    /// Links a country to the rate that applies to goods from it (table RatesCountryIN).
    /// </summary>
    public class RatesCountryIN : EntityBase
    {
        public Guid CountryID { get; set; }
        public Guid RateID { get; set; }
    }
}
