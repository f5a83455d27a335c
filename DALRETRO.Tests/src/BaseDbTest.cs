/*
 * Gives database tests a shared, logged-in session. Each test instance checks that default.udl is
 * in the base directory. If the static Context has no session manager yet, the instance connects,
 * prepares mapping, SQLite and catalogs, and logs in as the test user. The nested SqliteLoader
 * unpacks embedded libraries next to the test binaries before SQLite is initialized. Because the
 * session lives on the static Context, only the first instance pays for connecting and logging in,
 * and later instances reuse it.
 */
using System;
using System.IO;
using DALRETRO.AppServices;
using DALRETRO.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests
{
    [TestClass]
    [DeploymentItem("default.udl")]
    public class BaseDbTest : BaseTest
    {
        /// <summary>
        /// Shorthand for the session manager held by the static Context, which all test instances
        /// share.
        /// </summary>
        protected SessionManager Session => Context.SessionManager;

        public BaseDbTest()
        {
            CheckUdlExist();
            // Guarded so that connecting and logging in run only while no session manager exists;
            // a failed connect throws before any login is tried.
            if (Context.SessionManager == null)
            {
                if (!Context.Connect(new Guid("{970D4E40-1571-436B-9FBF-6785BCBCA6F9}"), out var ex))
                    throw new Exception($"Can't connect to DB!!");
                LoginByTestUser();
            }
        }

        ~BaseDbTest()
        {
        }

        public static string FileUdl
        {
            get => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "default.udl");
        }

        public void CheckUdlExist()
        {
            // Throws FileNotFoundException with the full path, so a connection file that wasn't
            // deployed fails the test before any connect attempt.
            if (!File.Exists(FileUdl))
                throw new FileNotFoundException($"Не удалось найти файл подключения к базе: {FileUdl}");
        }

        /// <summary>
        /// Авторизироваться тестовым пользователм
        /// </summary>
        private static void LoginByTestUser()
        {
            DALRETRO.Domain.Mapping.AutoMapperConfig.Initialize(new Guid("{970D4E40-1571-436B-9FBF-6785BCBCA6F9}"));
            SqliteLoader.ExtractNativeLibrary();
            Cat.Desktop.SDK.Helpers.SqliteTypesInitializer.Initialize();
            CatSyncService.Ref().SetImage();
            // Each asynchronous load is waited on, so login starts only after the catalogs finish
            // loading; if the session manager is still null, this catalog load is skipped.
            Context.SessionManager?.LoadCatalogs(false).Wait();
            CatalogsContainer.CreateServices(false);
            CatalogsContainer.LoadStaticCatalogsDeferred().Wait();
            if (!Context.Login("Test", "test"))
                throw new Exception("Cant login by test user!!");
        }

        /// <summary>
        /// Загрузка нативной библиотеки SQLite
        /// </summary>
        public static class SqliteLoader
        {
            [AssemblyInitialize]
            public static void ExtractNativeLibrary()
            {
                // Files are copied out of embedded resources only when they are absent, so an
                // existing copy is never overwritten; a resource that isn't embedded yields a null
                // stream and the copy throws.
                var assembly = typeof(SqliteLoader).Assembly;
                var resourceName = "DALRETRO.Tests.e_sqlite3.dll";
                var outputDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "runtimes", "win-x64", "native");
                var outputPath = Path.Combine(outputDir, "e_sqlite3.dll");

                if (!Directory.Exists(outputDir))
                    Directory.CreateDirectory(outputDir);

                if (!File.Exists(outputPath))
                {
                    using (var resourceStream = assembly.GetManifestResourceStream(resourceName))
                    using (var fileStream = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                    {
                        resourceStream.CopyTo(fileStream);
                    }
                }

                // Также извлекаем зависимые сборки, если они не найдены
                // Например Dapper.StrongName.dll, если он встроен как ресурс
                outputDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory);
                outputPath = Path.Combine(outputDir, "Dapper.StrongName.dll");
                resourceName = "DALRETRO.Tests.Dapper.StrongName.dll";
                if (!File.Exists(outputPath))
                {
                    using (var resourceStream = assembly.GetManifestResourceStream(resourceName))
                    using (var fileStream = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                    {
                        resourceStream.CopyTo(fileStream);
                    }
                }
                
                // Initializes SQLitePCL last, after both libraries have been written to disk.
                SQLitePCL.Batteries.Init();
            }
        }
    }
}
