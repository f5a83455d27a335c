/*
 * Maps ExpenseInvoice to Documents.ExpenseInvoice, keyed by ID. Every column takes its property's
 * name, with HeaderId and RegimeId written as HeaderID and RegimeID.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class ExpenseInvoiceMap : EntityTypeConfiguration<ExpenseInvoice>
    {
        public ExpenseInvoiceMap()
        {
            HasKey(t => t.ID);

            ToTable("ExpenseInvoice", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            // HeaderId is the key of the optional DocHeader relation below. A null HeaderId leaves
            // the invoice without a header, and the header lists the invoice in ExpenseInvoices.
            Property(t => t.HeaderId).HasColumnName("HeaderID");
            Property(t => t.IsHeld).HasColumnName("IsHeld");
            Property(t => t.FreeStoreID).HasColumnName("FreeStoreID");
            // FreeStoreID and DestFreeStoreID are plain columns; no navigation to a FreeStore is
            // configured for either.
            Property(t => t.DestFreeStoreID).HasColumnName("DestFreeStoreID");
            Property(t => t.RegNum1).HasColumnName("RegNum1");
            Property(t => t.RegNum2).HasColumnName("RegNum2");
            Property(t => t.RegNum3).HasColumnName("RegNum3");
            Property(t => t.RegimeId).HasColumnName("RegimeID");
            Property(t => t.Section).HasColumnName("Section");
            Property(t => t.IsRecycled).HasColumnName("IsRecycled");
            Property(t => t.NameFinishedProduct).HasColumnName("NameFinishedProduct");
            Property(t => t.TnvedCode).HasColumnName("TnvedCode");

            // Deleting the header cascades to the document.
            HasOptional(t => t.DocHeader).WithMany(p => p.ExpenseInvoices).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();
        }
    }
}
