/*
 * Wraps a list of VehicleReturnCheckList records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class VehicleReturnCheckListList
    {
        public IList<VehicleReturnCheckList> VehicleReturnCheckListLists { get; set; }
    }
}
