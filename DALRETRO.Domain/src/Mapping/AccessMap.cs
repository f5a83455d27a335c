/*
 * Maps the rights Access entity to Users.Access, keyed by ID. RoleID and ClassID are same-named
 * plain columns with no relationships configured here.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize.Rights;

namespace DALRETRO.Domain.Mapping
{
    public class AccessMap : EntityTypeConfiguration<Access>
    {
        public AccessMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Table & Column Mappings
            ToTable("Access", "Users");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.RoleID).HasColumnName("RoleID");
            Property(t => t.ClassID).HasColumnName("ClassID");
        }
    }
}
