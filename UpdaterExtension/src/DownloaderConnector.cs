/*
 * Wraps a download worker loaded from Downloader.dll in the updater's install directory and built
 * with the given SQL connection's connection string; callers fetch the worker through
 * GetDownloaderConnector and release it with Dispose.
 */
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;

namespace UpdaterExtension
{
    public class DownloaderConnector : ConnectorBase
    {
        private readonly AssemblyLoader Loader;
        private IDownloadWorker Connector;

        public DownloaderConnector(SqlConnection connection)
        {
            var programPath = GetProgramPath(System.AppDomain.CurrentDomain.BaseDirectory);
            Loader = new AssemblyLoader();
            // Connector stays null if the DLL holds no IDownloadWorker type, so
            // GetDownloaderConnector can return null.
            Connector = Loader.GetExtension<IDownloadWorker>(Path.Combine(programPath, "Downloader.dll"), connection.ConnectionString);
        }

        public override void Dispose()
        {
            if (Connector == null)
                return;

            // Only the reference is dropped; the worker itself is not disposed.
            Connector = null;
            System.GC.Collect();
        }
        
        public IDownloadWorker GetDownloaderConnector()
        {
            return Connector;
        }
    }

    public interface IDownloadWorker
    {
        event ProgressChangedEventHandler ProgressChanged;
        event System.EventHandler DownloadAllCompleted;
        int TotalFilesCount { get; }
        int TotalFilesDownloaded { get; }
        void CheckUpdates();
        bool HasUpdates { get; }
        void DownloadFilesAsync();
    }
}
