/*
 * Wraps a list of VehicleType records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class VehicleTypeList
    {
        public IList<VehicleType> VehicleTypeLists { get; set; }
    }
}
