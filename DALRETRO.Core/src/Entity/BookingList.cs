/*
 * Wraps a list of Booking items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class BookingList
    {
        public IList<Booking> BookingLists
        {
            get;
            set;
        }
    }
}
