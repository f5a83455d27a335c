/*
 * Maps UserSettings to Settings.UserSettings, keyed by ID; each row stores one XmlContent for a
 * Section and a UserID, which here is a plain column with no navigation to User.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Settings;

namespace DALRETRO.Domain.Mapping
{
    public class UserSettingsMap : EntityTypeConfiguration<UserSettings>
    {
        public UserSettingsMap()
        {
            HasKey(t => t.ID);

            ToTable("UserSettings", "Settings");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.UserID).HasColumnName("UserID");
            Property(t => t.Section).HasColumnName("Section");
            Property(t => t.XmlContent).HasColumnName("XmlContent");
        }
    }
}
