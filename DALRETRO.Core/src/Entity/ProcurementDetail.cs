/*
 * Holds one line of a procurement: the item and its name, unit price, quantity, tax id and tax
 * amount, line total, a paid flag, and the procurement date.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class ProcurementDetail
    {
        public int ProcurementDetailId { get; set; }
        public int ProcurementId { get; set; }
        public int ItemId { get; set; }
        public decimal ItemPrice { get; set; }
        public int Quantity { get; set; }
        public int TaxId { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal TotalPrice { get; set; }
        public bool IsPaid { get; set; }
        public string ItemName { get; set; }
        public System.DateTime ProcurementDate { get; set; }
    }
}
