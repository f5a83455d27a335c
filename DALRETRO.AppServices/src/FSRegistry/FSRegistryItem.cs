using System;

namespace DALRETRO.AppServices.FSRegistry
{
    /// <summary>
    /// A party of the FS registry with what is left of it on a date.
    /// </summary>
    public class FSRegistryItem
    {
        public string StoreCode { get; set; }

        public string NumDT { get; set; }

        public int? GoodyNum { get; set; }

        public string Identifier { get; set; }

        public string Name { get; set; }

        public string TnvedCode { get; set; }

        public int Procedure { get; set; }

        public string UnitCode { get; set; }

        public string UnitName { get; set; }

        public DateTime ReceiptDate { get; set; }

        public decimal QtyRemainder { get; set; }

        public decimal NettoRemainder { get; set; }

        public decimal BruttoRemainder { get; set; }

        public decimal CustomsCostRemainder { get; set; }

        public decimal InvoiceCostRemainder { get; set; }

        /// <summary>
        /// Quantity, weights and cost the party had when it was received.
        /// </summary>
        public decimal ReceiptQty { get; set; }

        public decimal ReceiptNetto { get; set; }

        public decimal ReceiptCustomsCost { get; set; }
    }
}
