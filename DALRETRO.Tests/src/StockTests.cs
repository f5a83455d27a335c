/*
 * Holds a test that recalculates two stock registries, plus a class of file and folder helpers for
 * tests. InitMigration points the registry container at a fixed local SQL Server database and does
 * not derive from BaseTest, so it uses neither the deployment items nor the UDL file. TestHelper
 * keeps temporary files in a Test folder under the base directory and reports failures through
 * MSTest asserts or exceptions.
 */
using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Registry;
using Sector.Registry.Models;

namespace DALRETRO.Tests
{
    [TestClass]
    public class StockTests
    {
        [TestMethod]
        public void InitMigration()
        {
            Configuration.ConfigureContainer(
                "Persist Security Info=True;Data Source=127.0.0.1;Initial Catalog=DALRETROTest1;User ID=sa;Password=<password>;MultipleActiveResultSets=true");
            // Has no assertions: it passes when configuration and both recalculations complete
            // without throwing.
            var registryManager = Configuration.RegistryManager();
            registryManager.CreatePartRegistry().RecalcPeriod();
            registryManager.CreateDetailPartRegistry().RecalcPeriod();
        }
    }
    
    public class TestHelper
    {
        public static string GetFileInTempFolder(string filename, bool mustExists = false)
        {
            // Empty names are rejected just like null ones; with mustExists set, a missing file
            // fails the test through an assert instead of an exception.
            if (string.IsNullOrEmpty(filename)) throw new ArgumentNullException("filename");
            var file = Path.Combine(GetTempFolder, filename);
            if (mustExists) Assert.IsTrue(File.Exists(file));
            return file;
        }

        /// <summary>
        /// Удалить целиком папку
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static bool DeleteDirectory(string directory)
        {
            if (string.IsNullOrEmpty(directory)) throw new ArgumentNullException(nameof(directory));
            if (!Directory.Exists(directory))
                throw new DirectoryNotFoundException(directory);

            // If the first recursive delete throws, it is tried once more and a second failure
            // propagates; the return value reports whether the folder is gone.
            try
            {
                Directory.Delete(directory, true);
            }
            catch
            {
                Directory.Delete(directory, true);
            }

            return !Directory.Exists(directory);
        }

        /// <summary>
        /// текущая папка программы
        /// </summary>
        public static string AppDir
        {
            get => AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Получить путь к временной папке
        /// </summary>
        public static string GetTempFolder
        {
            get
            {
                var tempFoler = Path.Combine(AppDir, "Test");
                Assert.IsNotNull(tempFoler);
                // Creates the Test folder on first use, so every caller of this property can rely
                // on the folder existing.
                if (!Directory.Exists(tempFoler))
                    Directory.CreateDirectory(tempFoler);
                Assert.IsTrue(Directory.Exists(tempFoler));
                return tempFoler;
            }
        }

        /// <summary>
        /// Возвращает имя временного файла
        /// </summary>
        /// <returns></returns>
        public static string GetTempFilename(string aExtention = "")
        {
            // The name is the invariant-culture text of the current local time's 64-bit binary
            // form, placed in the Test folder; an extension is added only when one is given.
            var tempFile = Path.Combine(GetTempFolder, DateTime.Now.ToBinary()
                .ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(aExtention)) return Path.ChangeExtension(tempFile, aExtention);
            return tempFile;
        }

        /// <summary>
        /// Удаляет указанный файл
        /// </summary>
        /// <param name="aFile">имя файла для удаления</param>
        public static void TryDeleteFile(string aFile)
        {
            try
            {
                // Any exception from the delete is swallowed, so callers get no sign of failure.
                File.Delete(aFile);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Удаляет указанный файл
        /// </summary>
        /// <param name="aFile">имя файла для удаления</param>
        public static void DeleteFile(string aFile)
        {
            if (string.IsNullOrEmpty(aFile)) throw new ArgumentNullException(nameof(aFile));
            if (!File.Exists(aFile))
                throw new FileNotFoundException(aFile);

            // Unlike TryDeleteFile, this throws both when the file is missing and when it is still
            // present after the delete.
            File.Delete(aFile);

            // и проверяем, наконец...
            if (File.Exists(aFile))
                throw new Exception("cant delete file:" + aFile);
        }
    }
}
