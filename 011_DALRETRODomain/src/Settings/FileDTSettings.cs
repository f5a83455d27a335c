using DALRETRO.Domain.Enum;

namespace DALRETRO.Domain.Settings
{
    /// <summary>
    /// Settings of the declaration file export.
    /// </summary>
    public class FileDTSettings : BaseSettings
    {
        public FileDTSettings(SessionManager sessionManager) : base(sessionManager, SettingsSection.FileDTSettings)
        { }
    }
}
