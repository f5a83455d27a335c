/*
 * Wraps a list of Fuel items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class FuelList
    {
        public IList<Fuel> FuelLists
        {
            get;
            set;
        }
    }
}
