/*
 * Builds one object for each of six settings groups from a single session manager, loads each one
 * right after creating it, and then hands out those same instances through read-only properties.
 * The fields are readonly and set only here, so every caller shares one instance per group for the
 * manager's lifetime, and a change made through one caller is seen by all others. If any Load
 * throws, the exception leaves the constructor and no manager is created.
 */
using DALRETRO.Domain.Enum;
namespace DALRETRO.Domain.Settings
{
    public class UserSettingsManager
    {
        private readonly DocumentsSettings documentsSettings;
        private readonly TipsSettings tipsSettings;
        private readonly FileDTSettings fileDTSettings;
        private readonly SpecialProcedures specialProcedures;
        private readonly VskladSettings vskladSettings;
        private readonly DbOptimizationSettings dbOptimizationSettings;

        public UserSettingsManager(SessionManager sessionManager)
        {
            documentsSettings = new DocumentsSettings(sessionManager);
            documentsSettings.Load(false);

            tipsSettings = new TipsSettings(sessionManager);
            tipsSettings.Load(false);

            fileDTSettings = new FileDTSettings(sessionManager);
            fileDTSettings.Load(false);

            specialProcedures = new SpecialProcedures(sessionManager);
            specialProcedures.Load(false);

            vskladSettings = new VskladSettings(sessionManager);
            // This group is the only one loaded with true; the other five pass false.
            vskladSettings.Load(true);

            dbOptimizationSettings = new DbOptimizationSettings(sessionManager);
            dbOptimizationSettings.Load(false);
        }

        public DocumentsSettings DocumentsSettings => documentsSettings;
        public TipsSettings TipsSettings => tipsSettings;
        public FileDTSettings FileDTSettings => fileDTSettings;
        public SpecialProcedures SpecialProcedures => specialProcedures;
        public VskladSettings VskladSettings => vskladSettings;
        public DbOptimizationSettings DbOptimizationSettings => dbOptimizationSettings;
    }
}
