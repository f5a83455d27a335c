using System.Collections.Generic;

namespace DALRETRO.AppServices.Import.DtMerge
{
    /// <summary>
    /// A value of a product that merging with a declaration carries over: its title and the
    /// product properties that hold it (copied together, in this order).
    /// </summary>
    public class ProductMergeField
    {
        public ProductMergeField(string title, params string[] propertyNames)
        {
            Title = title;
            PropertyNames = propertyNames;
        }

        public string Title { get; }

        public IEnumerable<string> PropertyNames { get; }

        public override string ToString()
        {
            return Title;
        }
    }
}
