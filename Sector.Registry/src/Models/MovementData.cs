using System;

namespace Sector.Registry.Models
{
    /// <summary>
    /// A customs-storage movement as CSDimensionsLogic hands it out: its key, quantity and
    /// direction with the receipt details callers match on.
    /// </summary>
    public class MovementData
    {
        public Guid Id { get; set; }

        public CSPartDimension Dimensions { get; set; }

        public decimal Quantity { get; set; }

        public MovementKind MovementKind { get; set; }

        public DateTime? LimitDate { get; set; }

        public string Name { get; set; }

        public string TnvedCode { get; set; }

        public string Consignor { get; set; }

        public Guid? CurrencyId { get; set; }

        public string Brand { get; set; }

        public Guid? QtyUnitId { get; set; }

        public Guid? PackingViewId { get; set; }

        public string Manufacturer { get; set; }

        public string PreviousReceiptNumDt { get; set; }

        public string ReceiptProcedure { get; set; }

        public Guid? OriginCountryId { get; set; }

        public string RegNoOis { get; set; }

        public string MnrAstana { get; set; }
    }
}
