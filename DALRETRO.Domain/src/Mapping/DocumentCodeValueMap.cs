/*
 * Maps DocumentCodeValue to Catalogs.DocumentCodeValues, keyed by ID, and links each value to its
 * DocumentCode through OwnerId.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class DocumentCodeValueMap : EntityTypeConfiguration<DocumentCodeValue>
    {
        public DocumentCodeValueMap()
        {
            HasKey(t => t.ID);

            ToTable("DocumentCodeValues", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.OwnerId).HasColumnName("OwnerID");
            Property(t => t.LanguageId).HasColumnName("LanguageID");

            // HasRequired makes OwnerID non-nullable, so every value must belong to an existing
            // DocumentCode.
            HasRequired(t => t.DocumentCode).WithMany(t => t.DocumentCodeValues).HasForeignKey(d => d.OwnerId);
        }
    }
}
