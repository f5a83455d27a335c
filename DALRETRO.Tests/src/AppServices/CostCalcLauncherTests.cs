/*
 * Checks that cost calculation does not ask for a launcher update when the launcher found through
 * the registry has exactly the minimum version. The test writes a real Launcher.exe assembly into
 * a fresh temporary folder and points the InstallDir registry value at that folder. It then asks
 * Context whether an update is needed. In finally it puts the registry value back and deletes the
 * folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using AwesomeAssertions;
using DALRETRO.AppServices;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.AppServicesCore
{
    /// <summary>
    /// Расчет себестоимости требует программу запуска 2.0.21 или новее из каталога Диспетчера программ,
    /// записанного в реестре (HKLM\Software\Sector\Utils\Updater, InstallDir). Под Mono реестр -
    /// файлы Mono; ключ, которого не было, тест удаляет.
    /// </summary>
    [TestClass]
    public class CostCalcLauncherTests
    {
        [TestMethod]
        public void NeedUpdateLauncherForRunCostCalc_Launcher2021InUpdaterFolder_IsEnough()
        {
            var dir = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A dynamic assembly saved to disk gives a genuine executable whose assembly version
            // is exactly 2.0.21.0. That is the boundary value, so the check has to accept an equal
            // version and not only a newer one.
            var launcher = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Launcher") { Version = new Version(2, 0, 21, 0) }, AssemblyBuilderAccess.Save, dir);
            // The module file name matches the name passed to Save, so a single-file Launcher.exe
            // carrying the assembly version is written into dir.
            launcher.DefineDynamicModule("Launcher", "Launcher.exe");
            launcher.Save("Launcher.exe");
            // Probed before CreateSubKey, because CreateSubKey creates every missing key along the
            // path. After that call the test could no longer tell whether the tree existed before.
            bool existed = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Sector") != null;
            var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Sector\Utils\Updater");
            var installDir = key.GetValue("InstallDir");
            key.SetValue("InstallDir", dir);
            try
            {
                Context.NeedUpdateLauncherForRunCostCalc().Should().BeFalse();
            }
            finally
            {
                // When the parent key was already there, only the value is written back, as an
                // empty string if it had none. Otherwise the whole tree this test created is
                // removed.
                if (existed)
                    key.SetValue("InstallDir", installDir ?? string.Empty);
                else
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Sector");
                key.Close();
                Directory.Delete(dir, true);
            }
        }
    }
}
