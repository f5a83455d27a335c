/*
 * Maps MNRTempProduct to Documents.MNRTempProducts, keyed by ID, with TnvedCode limited to 10
 * characters and DocumentID and SessionID as plain columns.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.MNR;

namespace DALRETRO.Domain.Mapping
{
    public class MNRTempProductMap : EntityTypeConfiguration<MNRTempProduct>
    {
        public MNRTempProductMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Properties
            Property(t => t.TnvedCode)
                .HasMaxLength(10);

            // Table & Column Mappings
            ToTable("MNRTempProducts", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            // The 10-character limit set above applies to this column, so a longer code fails
            // Entity Framework validation on save.
            Property(t => t.TnvedCode).HasColumnName("TnvedCode");
            Property(t => t.DocumentID).HasColumnName("DocumentID");
            Property(t => t.SessionID).HasColumnName("SessionID");
        }
    }
}
