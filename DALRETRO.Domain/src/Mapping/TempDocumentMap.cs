/*
 * Maps the TempDocument entity for Entity Framework to table Documents.TempDocuments, keyed on ID,
 * with each of its three properties bound to the column of the same name.
 */
namespace DALRETRO.Domain.Mapping
{
    public class TempDocumentMap : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DALRETRO.Domain.Models.Documents.TempDocument>
    {
        public TempDocumentMap() : base()
        {
            // Primary Key
            this.HasKey(t => t.ID);

            // Table & Column Mappings
            this.ToTable("TempDocuments", "Documents");
            this.Property(t => t.ID).HasColumnName("ID");
            this.Property(t => t.DocumentID).HasColumnName("DocumentID");
            this.Property(t => t.SessionID).HasColumnName("SessionID");
        }
    }
}
