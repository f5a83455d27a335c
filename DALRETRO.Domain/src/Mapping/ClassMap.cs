/*
 * Maps the rights Class entity to Users.Classes, keyed by ID, with Name stored in a same-named
 * column and limited to 100 characters.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize.Rights;

namespace DALRETRO.Domain.Mapping
{
    public class ClassMap : EntityTypeConfiguration<Class>
    {
        public ClassMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Properties
            Property(t => t.Name)
                .HasMaxLength(100);

            // Table & Column Mappings
            ToTable("Classes", "Users");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Name).HasColumnName("Name");
        }
    }
}
