/*
 * Wraps a list of VehicleReturn records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class VehicleReturnList
    {
        public IList<VehicleReturn> VehicleReturnLists { get; set; }
    }
}
