using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// A sort order offered in the report master.
    /// </summary>
    public class SortOrderItem
    {
        public SortOrder SortOrder { get; set; }

        public string Name { get; set; }
    }
}
