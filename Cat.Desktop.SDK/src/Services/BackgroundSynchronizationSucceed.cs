/*
 * Message reporting a finished background synchronization, carrying StructVersion and the
 * per-catalog batch results.
 */
using System.Collections.Generic;
using Cat.Sync.SDK.Models.JsonIndex;
using Cat.Sync.SQLite.SDK.Models;

namespace Cat.Desktop.SDK.Services
{
    public class BackgroundSynchronizationSucceed : BaseMessage
    {
        public int StructVersion { get; }
        public List<SQLiteBatchResponse.CatalogModel> CatalogsInfo { get; } = new List<SQLiteBatchResponse.CatalogModel>();
        
        public BackgroundSynchronizationSucceed(int structVersion, List<SQLiteBatchResponse.CatalogModel> catalogsInfo)
        {
            StructVersion = structVersion;
            // Replaces the empty list from the initializer with the caller's list, so a null
            // argument leaves CatalogsInfo null.
            CatalogsInfo = catalogsInfo;
        }
    }
}
