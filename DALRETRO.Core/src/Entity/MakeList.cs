/*
 * Wraps a list of Make records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class MakeList
    {
        public IList<Make> MakeLists { get; set; }
    }
}
