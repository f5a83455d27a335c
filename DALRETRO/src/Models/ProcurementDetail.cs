using System;

namespace DALRETRO.Models
{
    /// <summary>
    /// One procurement line on the payment screen: the item with its price, tax and total, and
    /// whether it is ticked for payment.
    /// </summary>
    public class ProcurementDetail
    {
        public DateTime ProcurementDate { get; set; }
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public decimal ItemPrice { get; set; }
        public int Quantity { get; set; }
        public int TaxId { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal TotalPrice { get; set; }
        public bool IsPaid { get; set; }
    }
}
