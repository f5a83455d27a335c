/*
 * Maps TempProduct to Documents.TempProducts. Each row holds an article, a manufacturer, a
 * document and a session, with no relationships configured and no field marked required here.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Document;

namespace DALRETRO.Domain.Mapping
{
    public class TempProductMap : EntityTypeConfiguration<TempProduct>
    {
        public TempProductMap()
        {
            HasKey(t => t.ID);

            // Article is limited to 50 characters, and longer values fail validation on
            // SaveChanges.
            Property(t => t.Article)
                .HasMaxLength(50);

            ToTable("TempProducts", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Article).HasColumnName("Article");
            Property(t => t.ManufacturerID).HasColumnName("ManufacturerID");
            Property(t => t.DocumentID).HasColumnName("DocumentID");
            Property(t => t.SessionID).HasColumnName("SessionID");
        }
    }
}
