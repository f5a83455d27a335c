/*
 * Maps ActionLink to Users.ActionLinks, keyed by ID. RoleID and ActionID are same-named columns,
 * and this map configures no relationships for them.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Authorize.Rights;

namespace DALRETRO.Domain.Mapping
{
    public class ActionLinkMap : EntityTypeConfiguration<ActionLink>
    {
        public ActionLinkMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Table & Column Mappings
            ToTable("ActionLinks", "Users");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.RoleID).HasColumnName("RoleID");
            Property(t => t.ActionID).HasColumnName("ActionID");
        }
    }
}
