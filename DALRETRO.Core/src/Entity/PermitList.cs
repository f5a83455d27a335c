/*
 * Wraps a list of Permit records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class PermitList
    {
        public IList<Permit> PermitLists { get; set; }
    }
}
