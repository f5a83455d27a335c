/*
 * Wraps a list of City items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class CityList
    {
        public IList<City> CityLists
        {
            get;
            set;
        }
    }
}
