/*
 * Wraps a list of Destination items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class DestinationList
    {
        public IList<Destination> DestinationLists
        {
            get;
            set;
        }
    }
}
