using System.Net;
using System.Net.Sockets;

namespace DALRETRO.Tests
{
    /// <summary>
    /// Адреса на 127.0.0.1 для локальных серверов тестов, на которые тесты направляют настройки.
    /// </summary>
    internal static class LocalHttp
    {
        /// <summary>
        /// Адрес на свободном сейчас порту, без завершающей косой черты.
        /// </summary>
        public static string FreeUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}";
        }

        /// <summary>
        /// Запущенный слушатель на свободном порту и его адрес, без завершающей косой черты.
        /// </summary>
        public static HttpListener Listen(out string url)
        {
            url = FreeUrl();
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            return listener;
        }
    }
}
