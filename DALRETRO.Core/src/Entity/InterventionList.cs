/*
 * Wraps a list of Intervention items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class InterventionList
    {
        public IList<Intervention> InterventionLists
        {
            get;
            set;
        }
    }
}
