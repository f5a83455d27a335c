/*
 * Maps the rights Action entity to Users.Actions, keyed by ID, with Name capped at 100 characters.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize.Rights;

namespace DALRETRO.Domain.Mapping
{
    /// <summary>
    /// Action resolves to the imported rights model; System is not imported here.
    /// </summary>
    public class ActionMap : EntityTypeConfiguration<Action>
    {
        public ActionMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Properties
            Property(t => t.Name)
                .HasMaxLength(100);

            // Table & Column Mappings
            ToTable("Actions", "Users");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.ClassID).HasColumnName("ClassID");
            Property(t => t.Name).HasColumnName("Name");
        }
    }
}
