/*
 * Wraps a list of Product records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class ProductList
    {
        public IList<Product> ProductLists { get; set; }
    }
}
