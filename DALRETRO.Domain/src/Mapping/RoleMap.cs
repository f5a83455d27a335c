/*
 * Maps Role to table Users.Roles, keyed by ID, and caps Name at 100 characters.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize;

namespace DALRETRO.Domain.Mapping
{
    public class RoleMap : EntityTypeConfiguration<Role>
    {
        public RoleMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Properties
            Property(t => t.Name)
                .HasMaxLength(100);

            // Table & Column Mappings
            ToTable("Roles", "Users");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Name).HasColumnName("Name");
            // IsAdministrator is stored in column IsAdmin; Role.IsAdmin() and User.IsAdmin() read
            // this flag.
            Property(t => t.IsAdministrator).HasColumnName("IsAdmin");
        }
    }
}
