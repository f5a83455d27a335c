/*
 * One item line of a purchase order with quantity, unit price, tax and total. Its decimals default
 * to 0 when unset.
 */
namespace DALRETRO.DAL.Entity
{
    public class tblPurchaseOrderDetail
    {
        public int PurchaseOrderDetailId { get; set; }
        public int PurchaseOrderId { get; set; }
        public int ItemId { get; set; }
        public int Quantity { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal TotalPrice { get; set; }
    
        public virtual tblPurchaseOrder tblPurchaseOrder { get; set; }
    }
}
