/*
 * Maps RateTempProduct to Documents.RateTempProducts. Each row holds a TNVED code for a document
 * and a session, and no relationships are configured. TnvedCode is capped at ten characters, so
 * Entity Framework validation rejects a longer code on SaveChanges.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Rates;

namespace DALRETRO.Domain.Mapping
{
    public class RateTempProductMap : EntityTypeConfiguration<RateTempProduct>
    {
        public RateTempProductMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Properties
            Property(t => t.TnvedCode)
                .HasMaxLength(10);

            // DocumentID is required, so its column is non-nullable.
            Property(t => t.DocumentID)
                .IsRequired();

            // SessionID is required as well, so a row cannot be saved without a session value.
            Property(t => t.SessionID)
                .IsRequired();

           
            // Table & Column Mappings
            ToTable("RateTempProducts", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.TnvedCode).HasColumnName("TnvedCode");
            Property(t => t.DocumentID).HasColumnName("DocumentID");
            Property(t => t.SessionID).HasColumnName("SessionID");

        }
    }
}
