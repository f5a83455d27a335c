// Stand-in for the execution request/response of the catalog maker's Cat.Sync SDK (written from its callers).
namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteExecutionBatchRequest
    {
        public SQLiteBatchDefinition BatchDefinition { get; set; }

        /// <summary>
        /// Connection to the (writable) image the batch is applied to.
        /// </summary>
        public string ConnectionString { get; set; }
    }

    public class SQLiteExecutionBatchResponse
    {
        public bool IsSucceed { get; set; }
    }
}
