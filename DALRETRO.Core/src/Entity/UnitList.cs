/*
 * Wraps a list of Unit records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class UnitList
    {
        public IList<Unit> UnitLists { get; set; }
    }
}
