/*
 * Maps CSReceipt to Documents.CSReceipt, keyed by ID. Every column takes its property's name, with
 * HeaderId written as HeaderID, and the header relation is configured last.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class CSReceiptMap : EntityTypeConfiguration<CSReceipt>
    {
        public CSReceiptMap()
        {
            HasKey(t => t.ID);

            ToTable("CSReceipt", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            // HeaderId is the foreign key of the optional DocHeader relation below, so a receipt
            // may have no header, and the header's CSReceipts collection lists it.
            Property(t => t.HeaderId).HasColumnName("HeaderID");
            Property(t => t.IsHeld).HasColumnName("IsHeld");
            Property(t => t.FreeStoreID).HasColumnName("FreeStoreID");
            Property(t => t.RegNum1).HasColumnName("RegNum1");
            Property(t => t.RegNum3).HasColumnName("RegNum3");
            Property(t => t.PrevProcedureCode).HasColumnName("PrevProcedureCode");
            Property(t => t.Consignor).HasColumnName("Consignor");
            Property(t => t.ConteinerNumber).HasColumnName("ConteinerNumber");
            Property(t => t.LimitDate).HasColumnName("LimitDate");
            Property(t => t.CurrencyID).HasColumnName("CurrencyID");

            // Deleting the header cascades to the document.
            HasOptional(t => t.DocHeader).WithMany(p => p.CSReceipts).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();
        }
    }
}
