/*
 * Makes a database backup file through one of two outside tools. When a Launcher.exe with a high
 * enough file version is found, a thread-pool task loads Updater.dll by reflection and asks its
 * recovery-point context to write the file; otherwise DBAdmin.exe is started with command-line
 * options and waited on. CreateBakup picks the path and builds a timestamped file name, and the
 * public CreateBackup packs its arguments into an array that the private overload unpacks on the
 * worker thread. Exceptions from the reflective steps reach the caller through the awaited task.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

using DALRETRO.AppServices;

namespace DALRETRO.Helpers
{
    public class UpdaterHelper
    {
        public async Task CreateBakup(Window owner)
        {
            string dir = Context.GetPath();
            var backupDir = Context.GetBackupDirectory();
            if (AllowLauncher())
            {
                // The time part uses dots in place of colons because colons are not allowed in
                // Windows file names.
                var fileName = $"{Context.SessionManager.Connection.Database}_{DateTime.Now:yyyy-MM-dd_HH.mm.ss}_объединение_с_ДТ.sbak";

                var systemRoot = Directory.GetDirectoryRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
                var backupRoot = Directory.GetDirectoryRoot(backupDir);
                // True when the backup directory's drive root differs from the system directory's
                // root, compared without regard to case: system C:\ with backup D:\Backups gives
                // true, while C:\ with c:\Data gives false.
                var isRemovable = string.Compare(systemRoot, backupRoot, ignoreCase: true) != 0;
                await new UpdaterHelper().CreateBackup(Path.Combine(backupDir, fileName), isRemovable, owner, App.InstanceRegistry);
                
            }
            else
            {
                // Plain concatenation, so the path from Context.GetPath must end with a separator
                // to form a valid file path.
                string dbAdmin = dir + "DBAdmin\\DBAdmin.exe";
                if(!File.Exists(dbAdmin))
                {
                    MessageBox.Show(owner, string.Format("Не найден файл \"{0}\".", dbAdmin), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Double quotes are stripped because the name ends up inside a quoted /file:
                // argument; a null Database name gives an empty prefix.
                var baseName = Context.SessionManager.Connection.Database?.Replace("\"", string.Empty);

                var fileName = $"{baseName}_{DateTime.Now:yyyy-MM-dd_HH.mm.ss}_объединение_с_ДТ.bak";
                string dbAdminCommand =
                    $"-backup_db /file:\"{fileName}\" /not_add_file /show_form /file_udl:\"{dir}default.udl\"";
                // WaitForExit blocks the calling thread until the tool closes, so this branch
                // finishes synchronously even though the method is async.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dbAdmin, dbAdminCommand)).WaitForExit();
            }
        }

        public static bool AllowLauncher()
        {
            if (Context.GetLauncherPath(out string path))
            {
                var launcher = Path.Combine(path, "Launcher.exe");

                if (!File.Exists(launcher))
                    return false;

                var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(launcher);

                var result = version.FileMajorPart +
                       version.FileMinorPart +
                       version.FileBuildPart +
                       version.FilePrivatePart >= 115;

                return result;
            }

            return false;
        }

        public async Task CreateBackup(string fileName, bool isRemovable, Window owner, string registryInstance)
        {
            // The registry key gets a \default suffix before it is passed to Updater's
            // GetInstance.
            await CreateBackupThread(new object[] { fileName, isRemovable, registryInstance + "\\default", owner });
        }

        private async Task CreateBackupThread(object obj)
        {
            await Task.Run(() =>
            {
                 object[] parameters = (object[])obj;

                // The indexes must match the order in which the public CreateBackup packs the
                // array.
                CreateBackup((string)parameters[0], (bool)parameters[1], (string)parameters[2]);
            });
        }

        private void CreateBackup(string fileName, bool isRemovable, string registryInstance)
        {
            if (!Context.GetLauncherPath(out string updPath))
                throw new Exception("Диспетчер программ не установлен.");

            var dllPath = Path.Combine(updPath, "Updater.dll");
            if (!File.Exists(dllPath))
                throw new FileNotFoundException($"Файл \"{dllPath}\" не найден.");

            var assembly = Assembly.LoadFrom(dllPath);

            var instancesContextType = assembly.GetType("Updater.Instances.InstancesContext");
            if (instancesContextType == null)
                throw new Exception("Updater.Instances.InstancesContext не найден.");

            var defaultConstructor = instancesContextType.GetConstructor(new Type[0]);
            if (defaultConstructor == null)
                throw new Exception("Конструктор без параметров для класса Updater.Instances.InstancesContext не найден.");

            var getInstance = instancesContextType.GetMethod("GetInstance");
            if (getInstance == null)
                throw new Exception("Метод GetInstance не найден у Updater.Instances.InstancesContext");

            var instance = defaultConstructor.Invoke(new object[] { });
            if (instance == null)
                throw new Exception("Updater.Instances.InstancesContext не удалось создать.");

            var instancesValue = getInstance.Invoke(instance, new object[] { registryInstance });
            if (instancesValue == null)
                throw new Exception("Инстанция не найдена.");

            var recoveryPointsContextType = assembly.GetType("Updater.RecoveryPoints.RecoveryPointsContext");
            if (recoveryPointsContextType == null)
                throw new Exception("Updater.RecoveryPoints.RecoveryPointsContext не найден.");

            var rpDefaultConstructor = recoveryPointsContextType.GetConstructor(new Type[0]);
            if (rpDefaultConstructor == null)
                throw new Exception("Конструктор без параметров для класса Updater.RecoveryPoints.RecoveryPointsContext не найден.");

            var rpInstance = rpDefaultConstructor.Invoke(new object[] { });
            if (rpInstance == null)
                throw new Exception("Updater.RecoveryPoints.RecoveryPointsContext не удалось создать.");

            // The overload is matched on the exact runtime type of the instance object, then
            // string and bool.
            var CreateRecoveryPointToFile = recoveryPointsContextType.GetMethod("CreateRecoveryPointToFile", new Type[] { instancesValue.GetType(), typeof(string), typeof(bool) });
            if (CreateRecoveryPointToFile == null)
                throw new Exception("Метод CreateRecoveryPointToFile не найден у Updater.RecoveryPoints.RecoveryPointsContext");

            // Any exception thrown inside the Updater method arrives wrapped in a
            // TargetInvocationException.
            CreateRecoveryPointToFile.Invoke(rpInstance, new object[] { instancesValue, fileName, isRemovable });
        }
    }
}
