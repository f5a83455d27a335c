/*
 * Carries an FS registry part's quantities, weights and costs; DecimalPrecision gives quantities
 * and weights 24 digits with 6 decimals, and costs 20 digits with 2.
 */
using Sector.Registry.Data;

namespace Sector.Registry.Models
{
    public class FSPartResources
    {
        [DecimalPrecision(24, 6)]
        public decimal Quantity { get; set; }
        [DecimalPrecision(24, 6)]
        public decimal RateQuantity { get; set; }
        [DecimalPrecision(24, 6)]
        public decimal Netto { get; set; }
        /// <summary>
        /// Brutto is the only value here that may be null.
        /// </summary>
        [DecimalPrecision(24, 6)]
        public decimal? Brutto { get; set; }
        [DecimalPrecision(20, 2)]
        public decimal CustomCost { get; set; }
        [DecimalPrecision(20, 2)]
        public decimal InvoiceCost { get; set; }
    }
}
