/*
 * Wraps a list of BookingDetail items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class BookingDetailList
    {
        public IList<BookingDetail> BookingDetailLists
        {
            get;
            set;
        }
    }
}
