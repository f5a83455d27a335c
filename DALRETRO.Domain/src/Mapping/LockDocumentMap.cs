/*
 * Maps LockDocument to Users.LockDocuments, keyed by ID. Each row pairs a SessionID with a
 * DocHeaderID, both plain columns with no configured relations.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize;

namespace DALRETRO.Domain.Mapping
{
    public class LockDocumentMap : EntityTypeConfiguration<LockDocument>
    {
        public LockDocumentMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Table & Column Mappings
            ToTable("LockDocuments", "Users");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.SessionId).HasColumnName("SessionID");
            Property(t => t.DocHeaderId).HasColumnName("DocHeaderID");
        }
    }
}
