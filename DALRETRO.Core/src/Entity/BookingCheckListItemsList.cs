/*
 * Wraps a list of BookingCheckList items; it holds whatever list is assigned and is null until
 * then.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class BookingCheckListItemsList
    {
        public IList<BookingCheckList> BookingCheckListItemLists
        {
            get;
            set;
        }
    }
}
