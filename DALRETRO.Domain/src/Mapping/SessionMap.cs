/*
 * Maps Session to table Users.Sessions, keyed by ID.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize;

namespace DALRETRO.Domain.Mapping
{
    public class SessionMap : EntityTypeConfiguration<Session>
    {
        public SessionMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Table & Column Mappings
            ToTable("Sessions", "Users");
            Property(t => t.ID).HasColumnName("ID");
            // Spid goes to column SPID and UserId to UserID; only the letter case differs from the
            // property names.
            Property(t => t.Spid).HasColumnName("SPID");
            Property(t => t.UserId).HasColumnName("UserID");
        }
    }
}
