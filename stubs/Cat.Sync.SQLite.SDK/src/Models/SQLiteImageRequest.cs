// Stand-in for the image download request/response of the catalog maker's Cat.Sync SDK (written from its callers).
namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteImageRequest
    {
        /// <summary>
        /// Struct version wanted; null takes the server's current one.
        /// </summary>
        public int? Version { get; set; }

        /// <summary>
        /// Folder the image is saved to.
        /// </summary>
        public string Directory { get; set; }
    }

    public class SQLiteImageResponse
    {
        public bool IsSucceed { get; set; }

        public string ErrorMessage { get; set; }

        public ResponseState State { get; set; }

        /// <summary>
        /// Struct version of the downloaded image.
        /// </summary>
        public int Version { get; set; }

        public string FilePath { get; set; }

        public enum ResponseState
        {
            Ok,
            ErrorNoInternet,
            ErrorLowDiskSpace,
            ErrorUnexpected
        }
    }
}
