using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.Reports
{
    /// <summary>
    /// A sort order offered for a column of a report template, with its name.
    /// </summary>
    public class SortOrderItem
    {
        public SortOrderItem(SortOrder sortOrder, string name)
        {
            SortOrder = sortOrder;
            Name = name;
        }

        public SortOrder SortOrder { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
