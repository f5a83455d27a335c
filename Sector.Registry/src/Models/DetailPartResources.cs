/*
 * Holds the summable amounts of a detail part record. Quantity, brutto and netto use scale 6.
 * Customs cost and invoice cost use scale 2; CustomCost is the field CSPartResources lacks.
 */
namespace Sector.Registry.Models
{
    using Sector.Registry.Data;

    public class DetailPartResources
    {
        [DecimalPrecision(24, 6)]
        public decimal Quantity { get; set; }

        [DecimalPrecision(24, 6)]
        public decimal Brutto { get; set; }

        [DecimalPrecision(24, 6)]
        public decimal Netto { get; set; }

        [DecimalPrecision(20, 2)]
        public decimal CustomCost { get; set; }

        [DecimalPrecision(20, 2)]
        public decimal InvoiceCost { get; set; }
    }
}
