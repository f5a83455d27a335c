using System;
using System.Linq;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Facts about the SQL Server the program works with.
    /// </summary>
    public static class Sys3Service
    {
        /// <summary>
        /// The data source names a server on this computer: ".", "(local)", "localhost",
        /// "127.0.0.1", this computer's name or a LocalDB instance, with or without an instance
        /// name, port or protocol prefix.
        /// </summary>
        public static bool IsLocalDB(string dataSource)
        {
            if (string.IsNullOrWhiteSpace(dataSource))
                return false;

            string server = dataSource.Trim();
            int colon = server.IndexOf(':');
            if (colon >= 0 && colon < 4)
                server = server.Substring(colon + 1);
            if (server.StartsWith("(localdb)", StringComparison.OrdinalIgnoreCase))
                return true;
            server = server.Split('\\', ',')[0].Trim();

            return new[] { ".", "(local)", "localhost", "127.0.0.1", Environment.MachineName }
                .Any(name => string.Equals(server, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
