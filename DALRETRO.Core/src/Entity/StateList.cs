/*
 * Wraps a list of State records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class StateList
    {
        public IList<State> StateLists { get; set; }
    }
}
