/*
 * Wraps a list of JobsheetDetail items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class JobsheetDetailList
    {
        public IList<JobsheetDetail> JobsheetDetailLists
        {
            get;
            set;
        }
    }
}
