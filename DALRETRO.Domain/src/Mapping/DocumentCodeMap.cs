/*
 * Maps DocumentCode to Catalogs.DocumentCodes, keyed by ID. Its DocumentCodeValues relation is
 * configured from the value side, in DocumentCodeValueMap.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class DocumentCodeMap : EntityTypeConfiguration<DocumentCode>
    {
        public DocumentCodeMap()
        {
            HasKey(t => t.ID);

            ToTable("DocumentCodes", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Code).HasColumnName("Code");
        }
    }
}
