using System;
using System.Collections.Generic;

namespace DALRETRO.AppServices.Reports.FS.ReportIdentifier
{
    /// <summary>
    /// A party of the FS registry found by DT number or identifier: what is left of it and its
    /// movements.
    /// </summary>
    public class FSSearchResultItem
    {
        public string StoreCode { get; set; }

        public string NumDT { get; set; }

        public int GoodyNum { get; set; }

        public string Identifier { get; set; }

        public string Name { get; set; }

        public decimal RemainQty { get; set; }

        public string QtyUnitNameMain { get; set; }

        public decimal RemainNetto { get; set; }

        public decimal RemainCustomsCost { get; set; }

        /// <summary>
        /// Each receipt and expense of the party.
        /// </summary>
        public List<FSSearchResultDetail> Details { get; set; } = new List<FSSearchResultDetail>();

        /// <summary>
        /// The movements summed per document.
        /// </summary>
        public List<FSSearchResultDetail> DetailGroups { get; set; } = new List<FSSearchResultDetail>();
    }

    /// <summary>
    /// A receipt or expense of a party.
    /// </summary>
    public class FSSearchResultDetail
    {
        public string MovementKindStr { get; set; }

        public DateTime Date { get; set; }

        public decimal Qty { get; set; }

        public string QtyUnitName { get; set; }

        public decimal Netto { get; set; }

        public decimal CustomsCost { get; set; }

        public string DocType { get; set; }

        public string DocNum { get; set; }
    }

    /// <summary>
    /// A party received more than once into the same store.
    /// </summary>
    public class FSDuplicateReceipt
    {
        public string StoreCode { get; set; }

        public string NumDT { get; set; }

        public int GoodyNum { get; set; }

        public string Identifier { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// The registration numbers of the receipts that posted the party.
        /// </summary>
        public string DocNum { get; set; }

        public List<Guid> RecorderIds { get; set; } = new List<Guid>();
    }
}
