/*
 * Wraps a list of UnitType records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class UnitTypeList
    {
        public IList<UnitType> UnitTypeLists { get; set; }
    }
}
