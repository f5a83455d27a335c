// Stand-in for the history record of the catalog maker's Cat.Sync SDK (written from its callers).
namespace Cat.Sync.SDK.Models.JsonIndex
{
    /// <summary>
    /// One change of a catalog as the server describes it.
    /// </summary>
    public class CatalogHistoryItem
    {
        public string Description { get; set; }
    }
}
