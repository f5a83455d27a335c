/*
 * Maps Document to Catalogs.Documents, keyed by ID. DocumentCodeID and IssueCountryID are plain
 * columns with no relationship configured here.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Document;

namespace DALRETRO.Domain.Mapping
{
    public class DocumentsMap : EntityTypeConfiguration<Document>
    {
        public DocumentsMap()
        {
            HasKey(t => t.ID);

            ToTable("Documents", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.DocumentCodeID).HasColumnName("DocumentCodeID");
            Property(t => t.IssueCountryID).HasColumnName("IssueCountryID");
        }
    }
}
