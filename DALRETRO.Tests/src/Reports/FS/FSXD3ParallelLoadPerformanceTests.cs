/*
 * Benchmarks loading FS receipt and expense XD3 files through non-public static loaders on
 * Context, timing one sequential pass and one Parallel.ForEach pass over the same sorted file
 * list. The path, file cap and parallelism come from test properties, appSettings or environment
 * variables. With no path the run is inconclusive. EnsureContextConnected sets up the database,
 * mapping, catalogs and login once per process, and a warmup load runs before timing. Each loader
 * is built once over a single options object and shared by both passes. The run passes when both
 * passes attempted every file and produced equal success and error counts, whatever the timings.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.FS
{
    [TestClass]
    [DeploymentItem("default.udl")]
    public class FSXD3ParallelLoadPerformanceTests : BaseTest
    {
        private const string ReceiptPathKey = "DALRETRO_FS_PERF_RECEIPT_XD3_PATH";
        private const string ExpensePathKey = "DALRETRO_FS_PERF_EXPENSE_XD3_PATH";
        private const string MaxFilesKey = "DALRETRO_FS_PERF_MAX_FILES";
        private const string ParallelismKey = "DALRETRO_FS_PERF_PARALLELISM";
        /// <summary>
        /// Guards the one-time Context setup when several callers reach it at once.
        /// </summary>
        private static readonly object ContextInitLock = new object();

        [TestMethod]
        public void FSReceiptXD3Load_ParallelBatch_ShouldReportPerformance()
        {
            RunLoadBenchmark(
                pathKey: ReceiptPathKey,
                loaderFactory: CreateReceiptLoader,
                documentKind: "FSReceipt");
        }

        [TestMethod]
        public void FSExpenseXD3Load_ParallelBatch_ShouldReportPerformance()
        {
            RunLoadBenchmark(
                pathKey: ExpensePathKey,
                loaderFactory: CreateExpenseLoader,
                documentKind: "FSExpense");
        }

        /// <summary>
        /// loaderFactory is called only after the context is connected, because building a loader
        /// invokes a Context options factory.
        /// </summary>
        private void RunLoadBenchmark<TDocument>(
            string pathKey,
            Func<Func<string, TDocument>> loaderFactory,
            string documentKind)
        {
            var path = GetSetting(pathKey);
            // Assert.Inconclusive throws, so nothing after it runs when no path is configured.
            if (string.IsNullOrWhiteSpace(path))
                Assert.Inconclusive("Set " + pathKey + " env var or appSettings value to run " + documentKind + " XD3 load benchmark.");

            var files = GetXD3Files(path);
            // A cap of 0 (the default) means no cap. A cap of 10 keeps the first ten paths of the
            // sorted list.
            var maxFiles = GetIntSetting(MaxFilesKey, 0);
            if (maxFiles > 0)
                files = files.Take(maxFiles).ToArray();

            if (files.Length == 0)
                Assert.Inconclusive(pathKey + " does not contain .xd3/.cc files: " + path);

            EnsureContextConnected();

            var loader = loaderFactory();
            // Example: on 8 cores with no setting this gives min(8, 4) = 4. A setting of 16 is
            // clamped to 8, and 0 or a negative value becomes 1.
            var parallelism = GetIntSetting(ParallelismKey, Math.Min(Environment.ProcessorCount, 4));
            parallelism = Math.Max(1, Math.Min(parallelism, Math.Max(1, Environment.ProcessorCount)));

            // Runs before both timed passes, so first-call costs are not charged to the sequential
            // pass only.
            WarmupLoader(files, loader);

            var sequential = Measure(documentKind, files, loader, parallel: false, parallelism: 1);
            var parallel = Measure(documentKind, files, loader, parallel: true, parallelism: parallelism);

            // For example, 1200 ms sequential and 400 ms parallel gives 3.00x. A parallel time of
            // zero reports 0 instead of an infinite ratio.
            var speedup = parallel.Elapsed.TotalMilliseconds == 0
                ? 0
                : sequential.Elapsed.TotalMilliseconds / parallel.Elapsed.TotalMilliseconds;

            TestContext.WriteLine($"{documentKind} files: {files.Length}");
            TestContext.WriteLine($"Sequential: {sequential.Elapsed.TotalMilliseconds:N0} ms, loaded: {sequential.LoadedCount}, errors: {sequential.ErrorCount}");
            TestContext.WriteLine($"Parallel ({parallelism}): {parallel.Elapsed.TotalMilliseconds:N0} ms, loaded: {parallel.LoadedCount}, errors: {parallel.ErrorCount}");
            TestContext.WriteLine($"Speedup: {speedup:N2}x");

            if (!string.IsNullOrWhiteSpace(sequential.FirstError))
                TestContext.WriteLine("Sequential first error: " + sequential.FirstError);

            if (!string.IsNullOrWhiteSpace(parallel.FirstError))
                TestContext.WriteLine("Parallel first error: " + parallel.FirstError);

            // Only counts are asserted, not timings, so a slow parallel pass does not fail the
            // run.
            Assert.AreEqual(files.Length, sequential.AttemptedCount, "Sequential load did not process all files.");
            Assert.AreEqual(files.Length, parallel.AttemptedCount, "Parallel load did not process all files.");
            Assert.AreEqual(sequential.LoadedCount, parallel.LoadedCount, "Parallel load changed successful file count.");
            Assert.AreEqual(sequential.ErrorCount, parallel.ErrorCount, "Parallel load changed error file count.");
        }

        /// <summary>
        /// The check runs once without the lock and again inside it, so only one thread performs
        /// the setup and later callers return at once.
        /// </summary>
        private static void EnsureContextConnected()
        {
            if (Context.SessionManager != null)
                return;

            lock (ContextInitLock)
            {
                if (Context.SessionManager != null)
                    return;

                // default.udl is copied next to the test binaries by the DeploymentItem attribute
                // on the class.
                string udlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "default.udl");
                if (!File.Exists(udlPath))
                    throw new FileNotFoundException("Не удалось найти файл подключения к базе: " + udlPath);

                // The same GUID is passed to both Connect and AutoMapperConfig.Initialize.
                if (!Context.Connect(Guid.Parse("{970D4E40-1571-436B-9FBF-6785BCBCA6F9}"), out Exception ex))
                    throw new Exception("Can't connect to DB!!", ex);

                DALRETRO.Domain.Mapping.AutoMapperConfig.Initialize(Guid.Parse("{970D4E40-1571-436B-9FBF-6785BCBCA6F9}"));
                BaseDbTest.SqliteLoader.ExtractNativeLibrary();
                Cat.Desktop.SDK.Helpers.SqliteTypesInitializer.Initialize();
                CatSyncService.Ref().SetImage();
                // Wait blocks until the asynchronous catalog load finishes, so later steps and the
                // login see loaded catalogs.
                Context.SessionManager?.LoadCatalogs(false).Wait();
                CatalogsContainer.CreateServices(false);
                CatalogsContainer.LoadStaticCatalogsDeferred().Wait();

                if (!Context.Login("Test", "test"))
                    throw new Exception("Cant login by test user!!");
            }
        }

        /// <summary>
        /// Runs a full collection, waits for finalizers, then collects again before starting the
        /// stopwatch, so garbage from earlier work is less likely to be collected during this pass.
        /// The stopwatch covers only the loading loop.
        /// </summary>
        private static BenchmarkResult Measure<TDocument>(
            string documentKind,
            string[] files,
            Func<string, TDocument> loader,
            bool parallel,
            int parallelism)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            var attemptedCount = 0;
            var loadedCount = 0;
            var errorCount = 0;
            string firstError = null;
            var firstErrorLock = new object();

            void LoadFile(string file)
            {
                // Counters are raised with Interlocked because parallel iterations update them
                // concurrently.
                System.Threading.Interlocked.Increment(ref attemptedCount);
                var result = TryLoad(documentKind, file, loader);
                if (result.IsOK)
                {
                    System.Threading.Interlocked.Increment(ref loadedCount);
                    return;
                }

                System.Threading.Interlocked.Increment(ref errorCount);
                // The unlocked check skips the lock once an error is stored, and the recheck
                // inside the lock keeps only the first message recorded.
                if (firstError == null)
                {
                    lock (firstErrorLock)
                    {
                        if (firstError == null)
                            firstError = result.Message;
                    }
                }
            }

            var stopwatch = Stopwatch.StartNew();
            if (parallel)
            {
                // MaxDegreeOfParallelism caps how many files load at the same time.
                Parallel.ForEach(files, new ParallelOptions { MaxDegreeOfParallelism = parallelism }, file => LoadFile(file));
            }
            else
            {
                foreach (var file in files)
                    LoadFile(file);
            }
            stopwatch.Stop();

            return new BenchmarkResult
            {
                Elapsed = stopwatch.Elapsed,
                AttemptedCount = attemptedCount,
                LoadedCount = loadedCount,
                ErrorCount = errorCount,
                FirstError = firstError
            };
        }

        /// <summary>
        /// Tries at most the first 50 files and stops at the first success. Failures here are
        /// ignored and not counted.
        /// </summary>
        private static void WarmupLoader<TDocument>(string[] files, Func<string, TDocument> loader)
        {
            foreach (var file in files.Take(Math.Min(files.Length, 50)))
            {
                var result = TryLoad("Warmup", file, loader);
                if (result.IsOK)
                    return;
            }
        }

        /// <summary>
        /// Every exception from the loader is caught and turned into a failed result carrying the
        /// bare file name and message. A null document also counts as a failure.
        /// </summary>
        private static LoadAttemptResult TryLoad<TDocument>(string documentKind, string file, Func<string, TDocument> loader)
        {
            try
            {
                var result = loader(file);
                if (result == null)
                    return new LoadAttemptResult { Message = documentKind + " loader returned null for " + file };

                return new LoadAttemptResult { IsOK = true };
            }
            catch (Exception ex)
            {
                return new LoadAttemptResult { Message = Path.GetFileName(file) + ": " + ex.Message };
            }
        }

        /// <summary>
        /// The options object is created once by a Context factory and is reused for every file in
        /// both passes.
        /// </summary>
        private static Func<string, FSReceipt> CreateReceiptLoader()
        {
            var options = InvokePrivateStatic("CreateFSReceiptXD3LoadOptions");
            return CreatePrivateLoader<FSReceipt>("LoadFSReceiptFromXD3", options);
        }

        private static Func<string, FSExpense> CreateExpenseLoader()
        {
            var options = InvokePrivateStatic("CreateFSExpenseXD3LoadOptions");
            return CreatePrivateLoader<FSExpense>("LoadFSExpenseFromXD3", options);
        }

        /// <summary>
        /// Matches the loader by its exact parameter types, string plus the options' runtime type.
        /// It compiles a direct call with the options baked in as a constant. If building or
        /// compiling the expression throws, it falls back to MethodInfo.Invoke on every call.
        /// </summary>
        private static Func<string, TDocument> CreatePrivateLoader<TDocument>(string methodName, object options)
        {
            var optionsType = options.GetType();
            var method = typeof(Context).GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(string), optionsType }, null);
            if (method == null)
                throw new MissingMethodException(typeof(Context).FullName, methodName);

            try
            {
                var fileName = Expression.Parameter(typeof(string), "fileName");
                var constant = Expression.Constant(options, optionsType);
                var call = Expression.Call(method, fileName, constant);
                var lambda = Expression.Lambda<Func<string, TDocument>>(call, fileName);
                return lambda.Compile();
            }
            catch
            {
                return fileName => (TDocument)method.Invoke(null, new object[] { fileName, options });
            }
        }

        private static object InvokePrivateStatic(string methodName)
        {
            var method = typeof(Context).GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic);
            if (method == null)
                throw new MissingMethodException(typeof(Context).FullName, methodName);

            return method.Invoke(null, null);
        }

        /// <summary>
        /// A path naming an existing file is used as-is, whatever its extension. A directory is
        /// searched recursively for .xd3 and .cc files, matched case-insensitively and sorted so
        /// the file cap always picks the same files.
        /// </summary>
        private static string[] GetXD3Files(string path)
        {
            if (File.Exists(path))
                return new[] { path };

            if (!Directory.Exists(path))
                Assert.Inconclusive("Path does not exist: " + path);

            return Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories)
                .Where(file =>
                {
                    var extension = Path.GetExtension(file);
                    return string.Equals(extension, ".xd3", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(extension, ".cc", StringComparison.OrdinalIgnoreCase);
                })
                .OrderBy(file => file)
                .ToArray();
        }

        /// <summary>
        /// Sources are tried in order: test property, appSettings, environment variable. Empty or
        /// whitespace values fall through to the next source, and the result is null when none is
        /// set.
        /// </summary>
        private string GetSetting(string name)
        {
            var testProperty = TestContext?.Properties[name];
            if (testProperty != null && !string.IsNullOrWhiteSpace(testProperty.ToString()))
                return testProperty.ToString();

            var appSetting = ConfigurationManager.AppSettings[name];
            if (!string.IsNullOrWhiteSpace(appSetting))
                return appSetting;

            return Environment.GetEnvironmentVariable(name);
        }

        private int GetIntSetting(string name, int defaultValue)
        {
            // A missing or non-numeric value gives defaultValue.
            return int.TryParse(GetSetting(name), out var value) ? value : defaultValue;
        }

        private class BenchmarkResult
        {
            public TimeSpan Elapsed { get; set; }
            public int AttemptedCount { get; set; }
            public int LoadedCount { get; set; }
            public int ErrorCount { get; set; }
            public string FirstError { get; set; }
        }

        /// <summary>
        /// IsOK stays false on failure, and Message then explains why.
        /// </summary>
        private class LoadAttemptResult
        {
            public bool IsOK { get; set; }
            public string Message { get; set; }
        }
    }
}
