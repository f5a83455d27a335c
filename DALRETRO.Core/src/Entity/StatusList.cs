/*
 * Wraps a list of Status records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class StatusList
    {
        public IList<Status> StatusLists { get; set; }
    }
}
