namespace DALRETRO.Domain.Mapping
{
    /// <summary>
    /// Entity Framework configuration of the warehouse declaration (table Invoice.Documents);
    /// its goods lines are Invoice.Products, joined by DocumentID.
    /// </summary>
    public class VskladDocumentMap : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DALRETRO.Domain.Models.Vsklad.Document>
    {
        public VskladDocumentMap() : base()
        {
            this.HasKey(t => t.ID);

            this.HasMany(t => t.Products)
                .WithRequired(p => p.Document)
                .HasForeignKey(p => p.DocumentID);

            this.ToTable("Documents", "Invoice");
            this.Property(t => t.ID).HasColumnName("ID");
            // The property name ends in Int but the column is DocumentStatus.
            this.Property(t => t.DocumentStatusInt).HasColumnName("DocumentStatus");
        }
    }
}
