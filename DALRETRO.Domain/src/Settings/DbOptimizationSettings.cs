using DALRETRO.Domain.Enum;

namespace DALRETRO.Domain.Settings
{
    /// <summary>
    /// Settings of the database optimization job.
    /// </summary>
    public class DbOptimizationSettings : BaseSettings
    {
        public DbOptimizationSettings(SessionManager sessionManager) : base(sessionManager, SettingsSection.DbOptimizationSettings)
        { }
    }
}
