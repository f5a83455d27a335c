/*
 * Wraps a list of ProcurementDetail records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class ProcurementDetailList
    {
        public IList<ProcurementDetail> ProcurementDetailLists { get; set; }
    }
}
