/*
 * Wraps a list of Category items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class CategoryList
    {
        public IList<Category> CategoryLists
        {
            get;
            set;
        }
    }
}
