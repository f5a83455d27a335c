/*
 * Runs catalog image synchronization against a local HTTP server that the test controls.
 * UnitsImage builds a 7.0 image with two units. Synchronize points the static
 * CatalogsService.SqliteSyncOptions at a fresh local URL, answers one request with the given
 * status and body, and waits for both the sync and the server. The tests check three outcomes: a
 * valid batch yields a new 7.1 image and keeps the old one, and each failing or empty answer
 * leaves only the original image and an empty temp folder. Retention drops an image file that
 * fails its check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AwesomeAssertions;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Services;
using Cat.Sync.SQLite.SDK;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Catalogs
{
    /// <summary>
    /// Синхронизация образа справочников через CatalogsService; сервер справочников поднимается тестом на 127.0.0.1.
    /// </summary>
    [TestClass]
    public class CatalogSyncTests
    {
        private const string UnitsSchema = @"
            CREATE TABLE Units (ID TEXT PRIMARY KEY, Code TEXT, Name TEXT, ShortName TEXT, ShortName2 TEXT, Shortname_EK TEXT, BeginDate TEXT, EndDate TEXT);";

        /// <summary>
        /// Static and shared by UnitsImage and Batch, so the batch's upsert and delete hit the rows
        /// the image holds. New values are drawn each run.
        /// </summary>
        private static readonly Guid Piece = Guid.NewGuid();
        private static readonly Guid Kilogram = Guid.NewGuid();

        [ClassInitialize]
        public static void Init(TestContext context)
        {
            SqliteTypesInitializer.Initialize();
        }

        private static CatalogImage UnitsImage()
        {
            var image = new CatalogImage(UnitsSchema);
            image.Insert("Units", new { ID = Piece, Code = "796", Name = "Штука", ShortName = "шт", BeginDate = new DateTime(2020, 1, 1) });
            image.Insert("Units", new { ID = Kilogram, Code = "166", Name = "Килограмм", ShortName = "кг", BeginDate = new DateTime(2020, 1, 1) });
            return image;
        }

        /// <summary>
        /// Синхронизирует образ, пока сервер отвечает status/body на один запрос (status 0 — сервера нет).
        /// </summary>
        private static async Task<CatalogsSynchronizationImageResult> Synchronize(CatalogImage image, int status, string body = "")
        {
            string url = LocalHttp.FreeUrl();
            CatalogsService.SqliteSyncOptions = new SQLiteSynchronizerOptions { ServerBaseUri = url };

            var listener = new HttpListener();
            Task serve = Task.CompletedTask;
            // With status 0 nothing listens on the URL, so the sync meets no server at all.
            if (status != 0)
            {
                listener.Prefixes.Add(url + "/");
                listener.Start();
                serve = Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync();
                    context.Response.StatusCode = status;
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
            }
            try
            {
                var result = await CatalogsService.SynchronizeImage(image.Path, image.Directory, "dev", ex => { }, msg => { });
                // Awaited after the sync, so the helper returns only once the single request has
                // been answered; an exception in the server task surfaces here.
                await serve;
                return result;
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>
        /// One catalog at revision 5: Piece is upserted with its short name changed to "шт." and
        /// Kilogram is deleted. The table name is a parameter so one case can send the same batch
        /// for a table the image lacks.
        /// </summary>
        private static string Batch(string table) => @"{
            ""Revision"": 5,
            ""Catalogs"": [ {
                ""Name"": ""Единицы измерения"", ""Table"": """ + table + @""", ""Key"": ""ID"",
                ""History"": [ { ""Description"": ""Изменено наименование 796"" } ],
                ""Upserts"": [ { ""ID"": """ + Piece + @""", ""Code"": ""796"", ""Name"": ""Штука"", ""ShortName"": ""шт."", ""BeginDate"": ""2020-01-01 00:00:00"" } ],
                ""Deletes"": [ """ + Kilogram + @""" ] } ] }";

        [TestMethod]
        public async Task SynchronizeImage_AppliesTheServerBatchToTheNextImage()
        {
            using var image = UnitsImage();

            var result = await Synchronize(image, 200, Batch("Units"));

            result.State.Should().Be(CatalogsSynchronizationImageResult.ResultState.Ok);
            // The result is a new file one step up, 7.0 to 7.1, in the same folder as the source.
            result.Image.FullName.Should().Be(Path.Combine(image.Directory, "catalogs.dev.7.1.db"));
            result.CatalogsInfo.Select(c => (c.Name, c.History.Single().Description))
                .Should().Equal(("Единицы измерения", "Изменено наименование 796"));
            // In the new image only Piece remains, with its new short name. The source image is
            // read next to show it still holds both rows.
            var units = await new CatalogsFacade(result.Image.FullName).GetAll<UnitsDto>();
            units.Select(u => (u.ID, u.ShortName)).Should().Equal((Piece, "шт."));
            (await new CatalogsFacade(image.Path).GetAll<UnitsDto>()).Should().HaveCount(2);
        }

        [TestMethod]
        public async Task SynchronizeImage_WithoutABatchToApply_KeepsTheImage()
        {
            using var image = UnitsImage();
            // Status 0 means no server, and 204 answers without a batch. The last case is a
            // well-formed batch for a table the image lacks, which must end in UnexpectedError
            // without leaving a new image behind.
            var cases = new List<(int status, string body, CatalogsSynchronizationImageResult.ResultState state)>
            {
                (0, "", CatalogsSynchronizationImageResult.ResultState.NoInternetAccess),
                (204, "", CatalogsSynchronizationImageResult.ResultState.Ok),
                (409, "", CatalogsSynchronizationImageResult.ResultState.SchemaMismatch),
                (500, "", CatalogsSynchronizationImageResult.ResultState.UnexpectedError),
                (200, Batch("NoSuchTable"), CatalogsSynchronizationImageResult.ResultState.UnexpectedError),
            };

            // All cases reuse one image, which works only because none of them may produce a new
            // image.
            foreach (var (status, body, state) in cases)
            {
                var result = await Synchronize(image, status, body);

                result.State.Should().Be(state, $"server answered {status}");
                result.HasUpdated.Should().BeFalse();
                Directory.GetFiles(image.Directory, "*.db").Should().Equal(image.Path);
                // Directory.GetFiles throws when the folder is missing, so this also requires the
                // sync to have left a temp folder behind, and an empty one.
                Directory.GetFiles(Path.Combine(image.Directory, "temp")).Should().BeEmpty();
            }
        }

        [TestMethod]
        public void ExecuteRetentionPolicy_KeepsTheNewestImageThatPassesTheCheck()
        {
            using var image = UnitsImage();
            // Next to the original go a valid copy named 7.1 and a text file named 7.2, which has
            // the newest name but is not a database.
            File.Copy(image.Path, Path.Combine(image.Directory, "catalogs.dev.7.1.db"));
            File.WriteAllText(Path.Combine(image.Directory, "catalogs.dev.7.2.db"), "не образ");

            using (var service = new CatalogsService(image.Directory, "dev", () => 7, version => { }, ex => { }, msg => { }))
            {
                service.ExecuteRetentionPolicy();
            }

            // Order is ignored here; the unreadable 7.2 is gone while both real images stay.
            Directory.GetFiles(image.Directory, "*.db").Select(Path.GetFileName)
                .Should().BeEquivalentTo("catalogs.dev.7.0.db", "catalogs.dev.7.1.db");
        }
    }
}
