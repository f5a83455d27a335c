/*
 * Maps FSReceipt to Documents.FSReceipt, keyed by ID, and links it through the optional HeaderID
 * foreign key to a DocHeader whose FSReceipts collection lists it.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class FSReceiptMap : EntityTypeConfiguration<FSReceipt>
    {
        public FSReceiptMap()
        {
            HasKey(t => t.ID);

            ToTable("FSReceipt", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.HeaderId).HasColumnName("HeaderID");

            // Deleting the header cascades to the document.
            HasOptional(t => t.DocHeader).WithMany(p => p.FSReceipts).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();
        }
    }
}
