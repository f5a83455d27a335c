namespace Sector.Registry.Models
{
    using Sector.Registry.Data;

    /// <summary>
    /// Figures summed into remains and turnovers. Weights and quantity keep six decimals and costs
    /// keep two.
    /// </summary>
    public class PartResources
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
