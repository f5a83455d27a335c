/*
 * Wraps a list of BookingBookletDetail items; the list is null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class BookingBookletDetailList
    {
        public IList<BookingBookletDetail> BookingBookletDetailLists
        {
            get;
            set;
        }
    }
}
