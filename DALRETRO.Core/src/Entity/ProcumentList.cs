/*
 * Wraps a list of Procurement records under the ProcurementLists property.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class ProcumentList
    {
        public IList<Procurement> ProcurementLists { get; set; }
    }
}
