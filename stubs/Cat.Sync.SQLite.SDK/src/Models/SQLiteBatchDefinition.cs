// Stand-in for the batch definition of the catalog maker's Cat.Sync SDK. The layout is this stand-in's own: it is the
// server's JSON answer to GET {ServerBaseUri}/api/sync/batch, plain or GZip-compressed:
// { "Revision": 5, "Catalogs": [ { "Name": "...", "Table": "Units", "Key": "ID", "History": [ { "Description": "..." } ],
//   "Upserts": [ { "ID": "...", "Code": "..." } ], "Deletes": [ "..." ] } ] }
using Cat.Sync.SDK.Models.JsonIndex;
using System.Collections.Generic;

namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteBatchDefinition
    {
        /// <summary>
        /// Data revision of the image once the batch is applied (kept in PRAGMA user_version).
        /// </summary>
        public int Revision { get; set; }

        public List<TableChanges> Catalogs { get; set; } = new List<TableChanges>();

        public class TableChanges
        {
            public string Name { get; set; }

            public string Table { get; set; }

            /// <summary>
            /// Key column that Deletes refer to.
            /// </summary>
            public string Key { get; set; } = "ID";

            public List<CatalogHistoryItem> History { get; set; } = new List<CatalogHistoryItem>();

            /// <summary>
            /// Whole rows, column name to value; a row with an existing key replaces it.
            /// </summary>
            public List<Dictionary<string, object>> Upserts { get; set; } = new List<Dictionary<string, object>>();

            public List<object> Deletes { get; set; } = new List<object>();
        }
    }
}
