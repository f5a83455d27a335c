// Stand-in for Cat.Sync.SQLite.SDK.SQLiteSynchronizerOptions of the catalog maker's Cat.Sync SDK (written from its callers).
using Cat.Sync.SDK;

namespace Cat.Sync.SQLite.SDK
{
    public class SQLiteSynchronizerOptions : SynchronizerOptions
    {
    }
}
