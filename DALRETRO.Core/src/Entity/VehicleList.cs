/*
 * Wraps a list of Vehicle records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class VehicleList
    {
        public IList<Vehicle> VehicleLists { get; set; }
    }
}
