/*
 * Maps ProductDocuments rows to Documents.ProductDocuments, keyed by ID. Each row pairs a product
 * identifier with a document identifier.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class ProductDocumentsMap : EntityTypeConfiguration<ProductDocuments>
    {
        public ProductDocumentsMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Properties
            Property(t => t.ProductID)
                .IsRequired();

            // Both identifiers are required, so their columns are non-nullable. No relationship or
            // uniqueness rule is configured here, so this mapping allows the same product and
            // document pair to repeat.
            Property(t => t.DocumentID)
                .IsRequired();

           
            // Table & Column Mappings
            ToTable("ProductDocuments", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.ProductID).HasColumnName("ProductID");
            Property(t => t.DocumentID).HasColumnName("DocumentID");

        }
    }
}
