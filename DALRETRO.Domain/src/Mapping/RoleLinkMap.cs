/*
 * Maps RoleLink, the join row between a user and a role, to table Users.RoleLinks, keyed by ID.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize;

namespace DALRETRO.Domain.Mapping
{
    public class RoleLinkMap : EntityTypeConfiguration<RoleLink>
    {
        public RoleLinkMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Table & Column Mappings
            ToTable("RoleLinks", "Users");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.UserID).HasColumnName("UserID");
            Property(t => t.RoleID).HasColumnName("RoleID");

            // Relationships
            HasRequired(t => t.User)
                .WithMany(t => t.RoleLinks)
                .HasForeignKey(d => d.UserID);
            // Both relations are required, so every RoleLink needs a UserID and a RoleID; each row
            // also appears in User.RoleLinks and Role.RoleLinks, which User.IsAdmin walks.
            HasRequired(t => t.Role)
                .WithMany(t => t.RoleLinks)
                .HasForeignKey(d => d.RoleID);
        }
    }
}
