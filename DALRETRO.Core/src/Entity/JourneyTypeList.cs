/*
 * Wraps a list of JourneyType items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class JourneyTypeList
    {
        public IList<JourneyType> JourneyTypeLists
        {
            get;
            set;
        }
    }
}
