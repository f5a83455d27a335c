using System;

namespace DALRETRO.AppServices.Reports.CS
{
    /// <summary>
    /// A party of the customs warehouse with what is left of it on the report date.
    /// </summary>
    public class RemainReportItem
    {
        public string StoreCode { get; set; }

        public string ReceiptNumDT { get; set; }

        public int GoodyNum { get; set; }

        public string Identifier { get; set; }

        public string Name { get; set; }

        public string TnvedCode { get; set; }

        public DateTime? ReceiptDate { get; set; }

        public DateTime? LimitDate { get; set; }

        public decimal RemainQty { get; set; }

        public decimal RemainBrutto { get; set; }

        public decimal RemainNetto { get; set; }

        public decimal RemainInvoiceCost { get; set; }
    }
}
