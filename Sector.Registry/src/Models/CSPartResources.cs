/*
 * Holds the summable amounts of a CS part record. Quantity, brutto and netto are declared at
 * precision 24, scale 6, and invoice cost at 20, 2.
 */
namespace Sector.Registry.Models
{
    using Sector.Registry.Data;

    public class CSPartResources
    {
        [DecimalPrecision(24, 6)]
        public decimal Quantity { get; set; }

        [DecimalPrecision(24, 6)]
        public decimal Brutto { get; set; }

        [DecimalPrecision(24, 6)]
        public decimal Netto { get; set; }

        [DecimalPrecision(20, 2)]
        public decimal InvoiceCost { get; set; }
    }
}
