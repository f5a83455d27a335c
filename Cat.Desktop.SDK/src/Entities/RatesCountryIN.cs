using System;

namespace Cat.Desktop.SDK.Entities
{
    /// <summary>
    /// Л или И для ставки
    /// </summary>
    public class RatesCountryIN: IRatesCountryIN
    {
        /// <summary>
        /// УИД <see cref="Guid"/> 
        /// </summary>
        public Guid RateID { get; set; }

        /// <summary>
        /// УИД <see cref="Guid"/> 
        /// </summary>
        public Guid CountryID { get; set; }
    }
}
