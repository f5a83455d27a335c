/*
 * Wraps a list of Jobsheet items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class JobsheetList
    {
        public IList<Jobsheet> JobsheetLists
        {
            get;
            set;
        }
    }
}
