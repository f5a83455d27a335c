/*
 * Wraps a list of Tax records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class TaxList
    {
        public IList<Tax> TaxLists { get; set; }
    }
}
