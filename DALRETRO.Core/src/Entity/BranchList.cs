/*
 * Wraps a list of Branch items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class BranchList
    {
        public IList<Branch> BranchLists
        {
            get;
            set;
        }
    }
}
