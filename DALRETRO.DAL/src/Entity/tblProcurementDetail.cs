/*
 * One procured item line with price, quantity, tax, total and a paid flag, linked to its header.
 */
namespace DALRETRO.DAL.Entity
{
    public class tblProcurementDetail
    {
        public int ProcurementDetailId { get; set; }
        public int ProcurementId { get; set; }
        public int ItemId { get; set; }
        public decimal ItemPrice { get; set; }
        public int Quantity { get; set; }
        public int TaxId { get; set; }
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// TotalPrice is stored as assigned; this class does not compute it.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public bool IsPaid { get; set; }
    
        public virtual tblProcurement tblProcurement { get; set; }
    }
}
