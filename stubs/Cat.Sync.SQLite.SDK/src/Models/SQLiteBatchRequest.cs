// Stand-in for Cat.Sync.SQLite.SDK.Models.SQLiteBatchRequest of the catalog maker's Cat.Sync SDK (written from its callers).
namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteBatchRequest
    {
        /// <summary>
        /// Connection to the image the batch is built for (read only is enough).
        /// </summary>
        public string ConnectionString { get; set; }
    }
}
