/*
 * Wraps a list of Supplier records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class SupplierList
    {
        public IList<Supplier> SupplierLists { get; set; }
    }
}
