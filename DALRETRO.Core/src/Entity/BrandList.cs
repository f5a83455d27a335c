/*
 * Wraps a list of Brand items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class BrandList
    {
        public IList<Brand> BrandLists
        {
            get;
            set;
        }
    }
}
