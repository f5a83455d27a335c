namespace Sector.Registry.Models
{
    using Sector.Registry.Data;

    /// <summary>
    /// Descriptive details of a general registry part (columns Attributes_* of Registries.Parts, as
    /// the migrations leave them).
    /// </summary>
    public class PartAttribute
    {
        public string ReceiptDT { get; set; }

        public string ReceiptDTName { get; set; }

        public string ReceiptDTTnved { get; set; }

        public string Product { get; set; }

        public string OriginCountry { get; set; }

        public string TNVED { get; set; }

        public string ReceiptTnved { get; set; }

        public string UnitCode { get; set; }

        public string CurencyCode { get; set; }

        [DecimalPrecision(11, 4)]
        public decimal CurencyRate { get; set; }

        public string CustomsProcedure { get; set; }

        public string CustomsModeCode { get; set; }

        public bool IsRecycled { get; set; }

        public string Comment { get; set; }
    }
}
