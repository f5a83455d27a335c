/*
 * Wraps a list of Country items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class CountryList
    {
        public IList<Country> CountryLists
        {
            get;
            set;
        }
    }
}
