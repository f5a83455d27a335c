/*
 * Maps Specification to Documents.Specifications, keyed by ID, and ties each specification
 * optionally to one DocHeader.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class SpecificationMap : EntityTypeConfiguration<Specification>
    {
        public SpecificationMap()
        {
            HasKey(t => t.ID);

            ToTable("Specifications", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            // HeaderId, stored as HeaderID, is also the foreign key of the DocHeader relation
            // below, so a null value leaves the specification without a header.
            Property(t => t.HeaderId).HasColumnName("HeaderID");

            // Deleting the header cascades to the document.
            HasOptional(t => t.DocHeader).WithMany(p => p.Specifications).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();
        }
    }
}
