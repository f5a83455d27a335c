using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AwesomeAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Cloud;

namespace DALRETRO.Tests.Cloud
{
    /// <summary>
    /// Сохранение документа в облако через CloudClient; сервер облака поднимается тестом на 127.0.0.1.
    /// </summary>
    [TestClass]
    public class CloudClientTests
    {
        private class LocalSettings : ICloudSettings
        {
            public string Url;
            public string GetCloudUrl() => Url;
            public string AccessToken() => "test-token";
            public IWebProxy GetProxy() => null;
        }

        private static async Task<(T result, string path, string auth, Exception error)> Exchange<T>(string answer, Func<CloudClient, Task<T>> call)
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
                    var context = await listener.GetContextAsync();
                    var seen = (context.Request.Url.AbsolutePath, context.Request.Headers["Authorization"]);
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return seen;
                });
                var client = new CloudClient(new LocalSettings { Url = $"http://127.0.0.1:{port}" });
                T result = default;
                Exception error = null;
                try { result = await call(client); } catch (Exception ex) { error = ex; }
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
                c => c.SaveAsync("123456789012", Guid.NewGuid(), DateTime.Today, "1", new object(), new object(), 1, 7, Guid.NewGuid()));

            error.Should().BeNull();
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
                c => c.SaveAsync("123456789012", Guid.NewGuid(), DateTime.Today, "1", new object(), new object(), 1, 7, Guid.NewGuid()));

            error.Should().BeOfType<CloudException>().Which.Message.Should().Be("document locked");
            revision.Should().BeNull();
        }
    }
}
