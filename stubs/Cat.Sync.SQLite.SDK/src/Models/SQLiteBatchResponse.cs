// Stand-in for Cat.Sync.SQLite.SDK.Models.SQLiteBatchResponse of the catalog maker's Cat.Sync SDK (written from its callers).
using Cat.Sync.SDK.Models;
using Cat.Sync.SDK.Models.JsonIndex;
using System.Collections.Generic;

namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteBatchResponse : PreflightBatchResponse
    {
        /// <summary>
        /// The changes to execute; set when State is BatchDefinition.
        /// </summary>
        public SQLiteBatchDefinition BatchDefinition { get; set; }

        /// <summary>
        /// The catalogs the batch changes, with the server's description of each change.
        /// </summary>
        public List<CatalogModel> Catalogs { get; set; } = new List<CatalogModel>();

        public class CatalogModel
        {
            public string Name { get; set; }

            public List<CatalogHistoryItem> History { get; set; } = new List<CatalogHistoryItem>();
        }
    }
}
