/*
 * Maps PurchaseInvoice to Documents.PurchaseInvoice, giving each listed property an explicit
 * column name. Each invoice is tied to an optional document header, and its CurrencyRate is stored
 * with fixed decimal precision.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class PurchaseInvoiceMap : EntityTypeConfiguration<PurchaseInvoice>
    {
        public PurchaseInvoiceMap()
        {
            HasKey(t => t.ID);

            ToTable("PurchaseInvoice", "Documents");
            // Precision (11, 4) allows seven digits before the decimal point and four after, so
            // 1234567.1234 fits and 12345678.0 does not.
            Property(t => t.CurrencyRate).HasPrecision(11, 4);
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.HeaderId).HasColumnName("HeaderID");
            Property(t => t.RegNum1).HasColumnName("RegNum1");
            Property(t => t.RegNum2).HasColumnName("RegNum2");
            Property(t => t.RegNum3).HasColumnName("RegNum3");
            Property(t => t.RegimeId).HasColumnName("RegimeID");
            Property(t => t.SrcCountryId).HasColumnName("SrcCountryID");
            Property(t => t.CurrencyID).HasColumnName("CurrencyID");
            Property(t => t.DeliveryId).HasColumnName("DeliveryID");
            Property(t => t.DeliveryLang).HasColumnName("DeliveryLang");
            Property(t => t.DeliveryPlace).HasColumnName("DeliveryPlace");
            Property(t => t.DeliveryTransferPlace).HasColumnName("DeliveryTransferPlace");
            Property(t => t.Consignor).HasColumnName("Consignor");
            // This call and the precision call above both configure the same CurrencyRate
            // property, and their settings combine.
            Property(t => t.CurrencyRate).HasColumnName("CurrencyRate");
            Property(t => t.IsHeld).HasColumnName("IsHeld");
            Property(t => t.Section).HasColumnName("Section");
            Property(t => t.FreeStoreID).HasColumnName("FreeStoreID");
            // HeaderId is optional, so an invoice can exist without a header. Deleting a header
            // cascades to its invoices, which the header reaches through its PurchaseInvoices
            // collection.
            HasOptional(t => t.DocHeader).WithMany(p => p.PurchaseInvoices).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();
        }

    }
}
