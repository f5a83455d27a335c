/*
 * Maps UserFieldSettings to table Settings.UserFieldSettings, keyed by ID.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Settings;

namespace DALRETRO.Domain.Mapping
{
    public class UserFieldSettingsMap : EntityTypeConfiguration<UserFieldSettings>
    {
        public UserFieldSettingsMap()
        {
            HasKey(t => t.ID);

            ToTable("UserFieldSettings", "Settings");
            Property(t => t.ID).HasColumnName("ID");
            // The enum is stored through FieldTypeMap.
            Ignore(t => t.FieldType);
            // The column named FieldType holds FieldTypeMap, so SQL against this table sees the
            // name FieldType; FieldName maps directly.
            Property(t => t.FieldTypeMap).HasColumnName("FieldType");
            Property(t => t.FieldName).HasColumnName("FieldName");
        }
    }
}
