/*
 * Tests CloudClient against local HTTP servers. Exchange runs one request against a server that
 * returns a fixed JSON answer. It reports the path and Authorization header the server saw,
 * together with the client's result or exception. LocalStore keeps saved requests in memory and
 * answers save, load, exists and sync requests by document type, so round-trip tests can save a
 * document and read it back through the same client. The round trips cover two attributed test
 * types, a warehouse document whose specification line points to its parent, and goods with their
 * rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using AwesomeAssertions;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using DALRETRO.Domain.Enum;
using DocHeader = DALRETRO.Domain.Models.Documents.DocHeader;
using GoodsTS = DALRETRO.Domain.Models.Documents.GoodsTS;
using DALRETRO.Domain.Models.Vsklad;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sector.Cloud;
using Sector.Cloud.Commands;
using Sector.Cloud.Models;
using Document = DALRETRO.Domain.Models.Vsklad.Document;

namespace DALRETRO.Tests.Cloud
{
    /// <summary>
    /// Сохранение документа в облако через CloudClient; сервер облака поднимается тестом на 127.0.0.1.
    /// </summary>
    [TestClass]
    public class CloudClientTests
    {
        /// <summary>
        /// The fixed token lets the tests check the Authorization header. Returning no proxy sends
        /// requests straight to the local listener.
        /// </summary>
        private class LocalSettings : ICloudSettings
        {
            public string Url;
            public string GetCloudUrl() => Url;
            public string AccessToken() => "test-token";
            public IWebProxy GetProxy() => null;
        }

        /// <summary>
        /// Serves exactly one request. The client call runs inside a try, so a thrown exception
        /// comes back as a value instead of ending the test before the server task is awaited. In
        /// that case result stays default.
        /// </summary>
        private static async Task<(T result, string path, string auth, Exception error)> Exchange<T>(string answer, Func<CloudClient, Task<T>> call)
        {
            var listener = LocalHttp.Listen(out string url);
            try
            {
                var serve = Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync();
                    var seen = (context.Request.Url.AbsolutePath, context.Request.Headers["Authorization"]);
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return seen;
                });
                var client = new CloudClient(new LocalSettings { Url = url });
                T result = default;
                Exception error = null;
                try { result = await call(client); } catch (Exception ex) { error = ex; }
                // Awaiting the server after the call guarantees the request was actually received
                // before its path and header are returned.
                var (path, auth) = await serve;
                return (result, path, auth, error);
            }
            finally
            {
                listener.Close();
            }
        }

        [TestMethod]
        public async Task Save_PostsToBinAndReturnsRevisionWhenOk()
        {
            var revisionId = Guid.NewGuid();
            var (revision, path, auth, error) = await Exchange(
                "{\"ResultCode\":0,\"Revision\":{\"id\":\"" + revisionId + "\",\"version\":3}}",
                c => c.SaveAsync<object>("123456789012", Guid.NewGuid(), DateTime.Today, "1", new object(), new object(), 1, 7, Guid.NewGuid()));

            error.Should().BeNull();
            // The save path ends with the bin passed as the first argument.
            path.Should().Be("/cloud/save/123456789012");
            auth.Should().Be("Bearer test-token");
            revision.Id.Should().Be(revisionId);
            revision.Version.Should().Be(3);
        }

        [TestMethod]
        public async Task Save_ThrowsCloudExceptionWithServiceMessageWhenError()
        {
            var (revision, _, _, error) = await Exchange(
                "{\"ResultCode\":1,\"ErrorMessage\":\"document locked\"}",
                c => c.SaveAsync<object>("123456789012", Guid.NewGuid(), DateTime.Today, "1", new object(), new object(), 1, 7, Guid.NewGuid()));

            // ResultCode 1 becomes a CloudException carrying the service's ErrorMessage, and no
            // revision is returned.
            error.Should().BeOfType<CloudException>().Which.Message.Should().Be("document locked");
            revision.Should().BeNull();
        }

        /// <summary>
        /// Облако на 127.0.0.1, которое хранит сохраненные документы и находит, отдает и
        /// перечисляет их только по типу, под которым они сохранены.
        /// </summary>
        private sealed class LocalStore : IDisposable
        {
            private readonly HttpListener listener;
            /// <summary>
            /// Every save in arrival order. Only the serve loop touches this list, and the loop
            /// handles one request at a time.
            /// </summary>
            private readonly List<SaveRequest> saved = new List<SaveRequest>();

            public LocalStore()
            {
                listener = LocalHttp.Listen(out string url);
                Url = url;
                // The loop runs in the background without being awaited. It ends when Dispose
                // closes the listener and GetContextAsync throws.
                Task.Run(Serve);
            }

            public string Url { get; }

            private async Task Serve()
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    // The command is the second path segment without its slash. For
                    // /cloud/save/123456789012, Segments is "/", "cloud/", "save/",
                    // "123456789012", which gives "save". The body is read whole before answering.
                    byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Answer(context.Request.Url.Segments[2].TrimEnd('/'), body)));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            private object Answer(string command, string body)
            {
                switch (command)
                {
                    case "save":
                        saved.Add(JsonConvert.DeserializeObject<SaveRequest>(body));
                        // The version counts the saves so far: 1 for the first, 2 for the second.
                        return new SaveResponse { Revision = new Revision { Id = Guid.NewGuid(), Version = saved.Count } };
                    case "load":
                        var load = JsonConvert.DeserializeObject<LoadRequest>(body);
                        // The latest save wins when one id was saved more than once. An unknown
                        // type and id pair answers ResultCode.Error instead of a document.
                        SaveRequest found = saved.LastOrDefault(s => s.Document.DocType == load.DocType && s.Document.RefId == load.DocId);
                        return found == null ? new { ResultCode = ResultCode.Error, ErrorMessage = "not found" } : (object)new { ResultCode = ResultCode.Ok, Document = found.Value };
                    case "exists":
                        var exists = JsonConvert.DeserializeObject<ExistsRequest>(body);
                        // Existence is matched on type and document number, not on the id.
                        SaveRequest same = saved.LastOrDefault(s => s.Document.DocType == exists.DocType && s.Document.DocNumber == exists.Number);
                        return new ExistsResponse { IsExists = same != null, Document = same?.Document };
                    default:
                        // Any other command is treated as sync. It lists the status and header of
                        // every save under the requested type, with no paging.
                        var sync = JsonConvert.DeserializeObject<SyncRequest>(body);
                        return new SyncResponse
                        {
                            Documents = saved.Where(s => s.Document.DocType == sync.DocType)
                                .Select(s => new SyncDescription { Status = s.Document.Status, Header = s.Document.Header }).ToList()
                        };
                }
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        /// Типы с явным GUID: Mono дает пустой GUID всем классам без атрибута, с ним типы различимы.
        [Guid("3b6f1d2e-8c4a-4f7e-9a51-2d0c6e8b7a13")]
        public class CloudDeclaration
        {
            public string Number { get; set; }
            public string Consignee { get; set; }
        }

        [Guid("9e2a4c71-5d3b-4e8f-b6a0-7f1c3d5e9b24")]
        public class CloudDeclarationInfo
        {
            public string Number { get; set; }
        }

        /// Документ уходит в облако своим JSON (как у документов склада и ТС), а заголовок — объектом другого типа.
        [TestMethod]
        public async Task SavedAsJson_IsFoundListedAndLoadedUnderItsOwnType()
        {
            const string bin = "123456789012", number = "50101/010125/0000001";
            var id = Guid.NewGuid();
            using (var store = new LocalStore())
            {
                var client = new CloudClient(new LocalSettings { Url = store.Url });

                // The header is saved as CloudDeclarationInfo while the type argument is
                // CloudDeclaration. The calls that follow find the document only if the client
                // sends that same type each time, and SyncAsync reads headers back as
                // CloudDeclarationInfo.
                await client.SaveAsync<CloudDeclaration>(bin, id, DateTime.Today, number,
                    JToken.FromObject(new CloudDeclaration { Number = number, Consignee = "ТОО Получатель" }),
                    new CloudDeclarationInfo { Number = number }, 0, 0, Guid.Empty);

                (await client.ExistsAsync<CloudDeclaration>(bin, number)).IsExists.Should().BeTrue();
                (await client.LoadDocAsync<CloudDeclaration>(bin, id)).Consignee.Should().Be("ТОО Получатель");
                (await client.SyncAsync<CloudDeclarationInfo>(bin, 0, 0, 100, typeof(CloudDeclaration)))
                    .Headers.Select(h => h.Header.Number).Should().Equal(number);
            }
        }

        /// Документ склада со строкой спецификации сохраняется в облако так, как его сохраняет менеджер документов, и загружается обратно.
        [TestMethod]
        public async Task VskladDocumentWithASpecificationLine_ComesBackFromTheCloud()
        {
            // The registry number parts feed DocInfo, whose RegistryNumber is sent as the document
            // number.
            var document = new Document { GtdRegistryNumber1 = "50101", GtdRegistryNumber2 = new DateTime(2025, 1, 1), GtdRegistryNumber3 = "0000001" };
            document.Products.Add(new Product { Key = 1, ProductType = VskladProductType.DTProduct, Document = document, Name = "Болты" });
            document.Products.Add(new Product { Key = 2, ParentKey = 1, ProductType = VskladProductType.SpecificationProduct, Document = document, Name = "Болт М8" });
            // Each product refers back to its document, so reference loops are skipped instead of
            // making serialization throw.
            var serializer = JsonSerializer.Create(new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            using (var store = new LocalStore())
            {
                var client = new CloudClient(new LocalSettings { Url = store.Url });
                await client.SaveAsync<Document>("123456789012", document.ID, DateTime.Now, DocInfo.FromDocument(document).RegistryNumber,
                    JToken.FromObject(document, serializer), DocInfo.FromDocument(document), 0, 0, Guid.Empty);

                Document loaded = await client.LoadDocAsync<Document>("123456789012", document.ID);

                loaded.Products.Select(p => p.Name).Should().Equal("Болты", "Болт М8");
                // The specification line has to keep its link to the parent line through the round
                // trip.
                loaded.Products.Last().ParentKey.Should().Be(1);
            }
        }

        /// Товары ТС сохраняются в облако так, как их сохраняет программа, и загружаются обратно с теми же строками.
        [TestMethod]
        public async Task GoodsTS_ComesBackFromTheCloudWithItsRowsOnce()
        {
            // The user-field type is set up before any product is built, and only when no other
            // test has done it first.
            if (!DALRETRO.Domain.UserField.UserFieldsHelper.IsInitialized)
                DALRETRO.Domain.UserField.UserFieldsHelper.InitType(null);
            var document = new GoodsTS { DocHeader = new DocHeader() };
            document.Items.Add(new DALRETRO.Domain.Models.Documents.Product { Name = "Товар 1" });
            var serializer = JsonSerializer.Create(new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            using (var store = new LocalStore())
            {
                var client = new CloudClient(new LocalSettings { Url = store.Url });
                await client.SaveAsync<GoodsTS>("123456789012", document.DocHeader.ID, DateTime.Now, "1",
                    JToken.FromObject(document, serializer), JToken.FromObject(document.DocHeader, serializer), 0, 0, Guid.Empty);

                GoodsTS loaded = await client.LoadDocAsync<GoodsTS>("123456789012", document.DocHeader.ID);

                // Equal with a single name also fails if the row came back twice.
                loaded.Items.Select(p => p.Name).Should().Equal("Товар 1");
            }
        }
    }
}
