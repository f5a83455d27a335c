/*
 * Checks that fetching the update history requests the configured URL, returns the server's HTML
 * unchanged, and afterwards no longer flags the history as needing display. A background task acts
 * as a one-shot HTTP server: it accepts a single request, answers with fixed UTF-8 HTML and hands
 * back the path and query it received. Context.UpdatesHistoryUrl is static shared state, so the
 * test saves it before pointing it at the local listener and restores it in finally.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AwesomeAssertions;
using DALRETRO.AppServices;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.AppServicesCore
{
    /// <summary>
    /// Вкладка "Обновления": история обновлений с сервера обновлений, которого адрес тест направляет на 127.0.0.1.
    /// </summary>
    [TestClass]
    public class ContextUpdatesHistoryTests
    {
        [TestMethod]
        public async Task GetUpdatesHistoryHTML_ShowsTheHistoryOfTheUpdateServer_AndMarksTheVersionShown()
        {
            const string history = "<html><body><h2>Версия 2.0</h2><p>Исправления</p></body></html>";
            var listener = LocalHttp.Listen(out string url);
            string previousUrl = Context.UpdatesHistoryUrl;
            try
            {
                // Serves exactly one request and returns its path and query, so the assertion can
                // compare the exact request with the URL that was configured.
                var serve = Task.Run(async () =>
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    byte[] bytes = Encoding.UTF8.GetBytes(history);
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return context.Request.Url.PathAndQuery;
                });
                // Removing the stored version marker first keeps a previous run from already
                // counting the history as shown. File.Delete does not throw when the file is
                // absent.
                File.Delete(Path.Combine(Context.GetAppDataPath(), "UpdatesHistory.version"));
                // The query string is kept so the test can check that it reaches the server
                // unchanged.
                Context.UpdatesHistoryUrl = url + "/api/v1/versions/history?programId=10&page=1";

                string html = await Context.GetUpdatesHistoryHTML();

                (await serve).Should().Be("/api/v1/versions/history?programId=10&page=1");
                html.Should().Be(history);
                // Checked only after the fetch: fetching is expected to record the version, so the
                // history no longer needs showing.
                Context.IsNeedShowUpdatesHistory().Should().BeFalse();
            }
            finally
            {
                Context.UpdatesHistoryUrl = previousUrl;
                listener.Close();
            }
        }
    }
}
