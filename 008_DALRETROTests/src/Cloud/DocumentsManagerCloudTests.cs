using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AwesomeAssertions;
using DALRETRO.AppServices.Cloud;
using DALRETRO.AppServices.Vsklad.CloudModels;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Cloud
{
    /// <summary>
    /// Версии документа виртуального склада в облаке: адрес облака берется из настройки
    /// CloudManager.Url, которую тест направляет на сервер, поднятый на 127.0.0.1.
    /// </summary>
    [TestClass]
    public class DocumentsManagerCloudTests
    {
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
        /// Отвечает на один запрос и возвращает путь запроса.
        /// </summary>
        private static async Task<string> ServeOnce(string answer, Action call)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            try
            {
                var serve = Task.Run(async () =>
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return context.Request.Url.AbsolutePath;
                });
                CloudManager.Url = $"http://127.0.0.1:{port}";
                await Task.Run(call);
                return await serve;
            }
            finally
            {
                listener.Close();
            }
        }

        [TestMethod]
        public async Task GetActualRevision_TakesTheActualVersionOfTheCloud()
        {
            Guid actualId = Guid.NewGuid();
            RevisionDescription actual = null;
            var error = new CloudErrorInfo();

            string path = await ServeOnce(
                "{\"ResultCode\":0,\"Revisions\":[" +
                "{\"id\":\"" + Guid.NewGuid() + "\",\"version\":3,\"isActual\":false,\"comment\":\"старая\"}," +
                "{\"id\":\"" + actualId + "\",\"version\":2,\"isActual\":true,\"workPlace\":5,\"comment\":\"рабочая\"}]}",
                () => actual = DocumentsManagerContext.GetActualRevision(Guid.NewGuid(), error));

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

            await ServeOnce("{\"ResultCode\":1,\"ErrorMessage\":\"нет доступа\"}",
                () => DocumentsManagerContext.GetRevisions(Guid.NewGuid(), error).Should().BeEmpty());

            error.IsError.Should().BeTrue();
            error.IsResponseError.Should().BeTrue();
            error.Message.Should().Be("нет доступа");
        }
    }
}
