/*
 * Maps PurchaseInvoicePT to Documents.PurchaseInvoicePT, with only a key, a header link, a held
 * flag and a free-store identifier.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class PurchaseInvoicePTMap : EntityTypeConfiguration<PurchaseInvoicePT>
    {
        public PurchaseInvoicePTMap()
        {
            HasKey(t => t.ID);

            ToTable("PurchaseInvoicePT", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.HeaderId).HasColumnName("HeaderID");
            Property(t => t.IsHeld).HasColumnName("IsHeld");
            Property(t => t.FreeStoreID).HasColumnName("FreeStoreID");

            // The header's PurchaseInvoicesPT collection comes from this optional link, and
            // deleting the header cascades to these rows.
            HasOptional(t => t.DocHeader).WithMany(p => p.PurchaseInvoicesPT).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();
        }

    }
}
