/*
 * Tests the revision calls of DocumentsManagerContext and VskladDocumentsList.WithCloud against a
 * one-request HTTP server on 127.0.0.1. CloudManager.Url is static state shared by every test in
 * the class. The class initializer saves it, ServeOnce points it at each new listener, and the
 * class cleanup puts it back. ServeOnce starts the server task first, runs the code under test on
 * a pool thread, and then returns the path and body the code sent. Each test checks that request
 * and also what the call returned or wrote into its CloudErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AwesomeAssertions;
using DALRETRO.AppServices.Cloud;
using DALRETRO.AppServices.Vsklad.CloudModels;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using DALRETRO.Domain.Enum;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Document = DALRETRO.Domain.Models.Vsklad.Document;

namespace DALRETRO.Tests.Cloud
{
    /// <summary>
    /// Версии документа виртуального склада в облаке и список документов менеджера при включенной
    /// синхронизации: адрес облака берется из настройки
    /// CloudManager.Url, которую тест направляет на сервер, поднятый на 127.0.0.1.
    /// </summary>
    [TestClass]
    public class DocumentsManagerCloudTests
    {
        /// <summary>
        /// Holds the value CloudManager.Url had before any test here ran, because ServeOnce
        /// overwrites it for every test.
        /// </summary>
        private static string previousUrl;

        [ClassInitialize]
        public static void RememberUrl(TestContext context)
        {
            previousUrl = CloudManager.Url;
        }

        [ClassCleanup]
        public static void RestoreUrl()
        {
            CloudManager.Url = previousUrl;
        }

        /// <summary>
        /// Отвечает на один запрос и возвращает путь и тело запроса.
        /// </summary>
        private static async Task<(string Path, string Body)> ServeOnce(string answer, Action call)
        {
            // LocalHttp.Listen gives the listener and, through the out parameter, the address that
            // becomes CloudManager.Url for the call.
            var listener = LocalHttp.Listen(out string url);
            try
            {
                // Only one request is answered, so the path and body returned are those of the
                // first request the call makes.
                var serve = Task.Run(async () =>
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    // The request body is read as UTF-8 before the answer is written, so the test
                    // can parse the JSON the code under test sent.
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    // AbsolutePath leaves out any query string, so tests compare against the path
                    // alone.
                    return (context.Request.Url.AbsolutePath, body);
                });
                CloudManager.Url = url;
                // The call is synchronous, so it runs on a pool thread while the server task
                // answers it.
                await Task.Run(call);
                return await serve;
            }
            finally
            {
                // Closing in finally frees the port even when the call or an assertion inside it
                // throws.
                listener.Close();
            }
        }

        [TestMethod]
        public async Task GetActualRevision_TakesTheActualVersionOfTheCloud()
        {
            Guid actualId = Guid.NewGuid();
            RevisionDescription actual = null;
            var error = new CloudErrorInfo();

            // The answer lists a non-actual revision with version 3 before the actual one with
            // version 2. Num must come out as 2, so the actual revision is chosen by isActual and
            // not by the highest version.
            string path = (await ServeOnce(
                "{\"ResultCode\":0,\"Revisions\":[" +
                "{\"id\":\"" + Guid.NewGuid() + "\",\"version\":3,\"isActual\":false,\"comment\":\"старая\"}," +
                "{\"id\":\"" + actualId + "\",\"version\":2,\"isActual\":true,\"workPlace\":5,\"comment\":\"рабочая\"}]}",
                () => actual = DocumentsManagerContext.GetActualRevision(Guid.NewGuid(), error))).Path;

            // Only the prefix is checked, because the rest of the path carries the random document
            // id.
            path.Should().StartWith("/cloud/revisions/");
            error.IsError.Should().BeFalse();
            actual.ID.Should().Be(actualId);
            actual.Num.Should().Be(2);
            actual.WorkPlace.Should().Be(5);
            actual.RevisionComment.Should().Be("рабочая");
        }

        [TestMethod]
        public async Task GetRevisions_ErrorOfTheStore_IsAResponseError()
        {
            var error = new CloudErrorInfo();

            // ResultCode 1 means the store refused. GetRevisions then returns an empty list and
            // fills the error object instead of throwing.
            await ServeOnce("{\"ResultCode\":1,\"ErrorMessage\":\"нет доступа\"}",
                () => DocumentsManagerContext.GetRevisions(Guid.NewGuid(), error).Should().BeEmpty());

            error.IsError.Should().BeTrue();
            error.IsResponseError.Should().BeTrue();
            error.Message.Should().Be("нет доступа");
        }

        /// <summary>
        /// Builds an import header in which GtdRegistryNumber2 is the date and GtdRegistryNumber3
        /// the number. All other fields are fixed, so two headers differ only by id, date, number
        /// and consignee.
        /// </summary>
        private static DocInfo Info(string number, DateTime date, string consignee = "ТОО Получатель")
        {
            return new DocInfo
            {
                ID = Guid.NewGuid(),
                DocumentType = DocumentType.Import,
                GtdRegistryNumber1 = "50509",
                GtdRegistryNumber2 = date,
                GtdRegistryNumber3 = number,
                CustomsProcedure = "40",
                CustomsModeCode = "00",
                TotalCustCost = 1250.5m,
                ContractCurrencyCode = "USD",
                Consignor = "Shipper Ltd",
                Consignee = consignee
            };
        }

        /// <summary>
        /// Заголовок облака в том виде, в каком его сохраняет DocumentsManagerContext.SaveDocument.
        /// </summary>
        private static object Entry(int status, DocInfo header)
        {
            // The header is serialized to a JSON string and then nested as a string inside the
            // entry, so it is encoded twice.
            return new { Status = status, Header = JsonConvert.SerializeObject(header) };
        }

        private static string Answer(params object[] entries)
        {
            // MaxRowId and TotalChanges are both set to the entry count. The entry order decides
            // nothing in these tests.
            return JsonConvert.SerializeObject(new { ResultCode = 0, MaxRowId = entries.Length, TotalChanges = entries.Length, Documents = entries });
        }

        [TestMethod]
        public async Task WithCloud_SetsTheStatusOfLocalRowsAndAddsDocumentsOnlyInTheCloud()
        {
            var start = new DateTime(2024, 3, 1);
            var stop = new DateTime(2024, 3, 31);
            DocInfo synced = Info("0000001", new DateTime(2024, 3, 5));
            DocInfo changed = Info("0000002", new DateTime(2024, 3, 6));
            DocInfo local = Info("0000003", new DateTime(2024, 3, 7));
            DocInfo cloudOnly = Info("0000004", new DateTime(2024, 3, 8));
            DocInfo cloudOutOfRange = Info("0000005", new DateTime(2024, 4, 2));
            DocInfo inTrash = Info("0000006", new DateTime(2024, 3, 9));
            // Shares its id, number and date with changed but has another consignee, so the cloud
            // copy of changed differs from the local one.
            DocInfo changedInCloud = Info(changed.GtdRegistryNumber3, changed.GtdRegistryNumber2.Value, "ТОО Другой получатель");
            changedInCloud.ID = changed.ID;
            List<DocInfo> result = null;

            // Local rows are synced, changed and local. In the cloud, synced matches exactly and
            // changed differs. cloudOnly falls inside 1 to 31 March, cloudOutOfRange falls on 2
            // April, and inTrash has Status 1. Only cloudOnly should be added.
            string request = (await ServeOnce(
                Answer(Entry(0, synced), Entry(0, changedInCloud), Entry(0, cloudOnly), Entry(0, cloudOutOfRange), Entry(1, inTrash)),
                () => result = VskladDocumentsList.WithCloud(new List<DocInfo> { synced, changed, local }, start, stop))).Body;

            // Заголовки запрашиваются по типу документа склада, как его загружает и ищет облако.
            JObject.Parse(request)["DocType"].Value<string>().Should().Be(typeof(Document).GUID.ToString());
            // BeEquivalentTo ignores order. Numbers 0000005 (out of range) and 0000006 (status 1)
            // must be missing.
            result.Select(d => d.GtdRegistryNumber3).Should().BeEquivalentTo(new[] { "0000001", "0000002", "0000003", "0000004" });
            synced.SyncDocStatus.Should().Be((int)SyncStatus.Sync);
            changed.SyncDocStatus.Should().Be((int)SyncStatus.NotSync);
            local.SyncDocStatus.Should().Be((int)SyncStatus.Local);
            DocInfo listed = result.Single(d => d.ID == cloudOnly.ID);
            listed.SyncDocStatus.Should().Be((int)SyncStatus.Cloud);
            // The row added from the cloud is built from the nested header, so its fields must
            // equal those of the header that was sent.
            listed.RegistryNumber.Should().Be(cloudOnly.RegistryNumber);
            listed.TotalCustCost.Should().Be(1250.5m);
            listed.Consignee.Should().Be("ТОО Получатель");
        }

        [TestMethod]
        public async Task WithCloud_CloudError_ListsTheLocalRowsAsTheyAre()
        {
            DocInfo local = Info("0000001", new DateTime(2024, 3, 5));
            List<DocInfo> result = null;

            await ServeOnce("{\"ResultCode\":1,\"ErrorMessage\":\"нет доступа\"}",
                () => result = VskladDocumentsList.WithCloud(new List<DocInfo> { local }, DateTime.MinValue, DateTime.MaxValue));

            // On a cloud error the input list comes back exactly as given, and no status is set on
            // its rows.
            result.Should().Equal(local);
            local.SyncDocStatus.Should().BeNull();
        }
    }
}
