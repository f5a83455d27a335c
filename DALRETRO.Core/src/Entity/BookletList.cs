/*
 * Wraps a list of Booklet items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class BookletList
    {
        public IList<Booklet> BookletLists
        {
            get;
            set;
        }
    }
}
