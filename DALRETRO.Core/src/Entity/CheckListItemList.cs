/*
 * Wraps a list of CheckListItem items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class CheckListItemList
    {
        public IList<CheckListItem> CheckListItemLists
        {
            get;
            set;
        }
    }
}
