/*
 * Wraps a list of JobsheetProduct items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class JobsheetProductList
    {
        public IList<JobsheetProduct> JobsheetProductLists
        {
            get;
            set;
        }
    }
}
