/*
 * Wraps a list of VehicleReturnBookletDetail records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class VehicleReturnBookletDetailList
    {
        public IList<VehicleReturnBookletDetail> VehicleReturnBookletDetailLists { get; set; }
    }
}
