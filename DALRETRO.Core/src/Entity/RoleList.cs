/*
 * Wraps a list of Role records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class RoleList
    {
        public IList<Role> RoleLists { get; set; }
    }
}
