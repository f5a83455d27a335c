/*
 * Maps User to table Users.Users, keyed by ID; Name is required, and Name and Password are each
 * capped at 100 characters.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize;

namespace DALRETRO.Domain.Mapping
{
    public class UserMap : EntityTypeConfiguration<User>
    {
        public UserMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Properties
            Property(t => t.Name)
                .IsRequired()
                .HasMaxLength(100);

            // Password has no IsRequired, so unlike Name it may be null.
            Property(t => t.Password)
                .HasMaxLength(100);

            // Table & Column Mappings
            ToTable("Users", "Users");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Name).HasColumnName("Name");
            Property(t => t.Password).HasColumnName("Password");
            // IsActive and IsAllowEditSpr map to same-named columns.
            Property(t => t.IsActive).HasColumnName("IsActive");
            Property(t => t.IsAllowEditSpr).HasColumnName("IsAllowEditSpr");
        }
    }
}
