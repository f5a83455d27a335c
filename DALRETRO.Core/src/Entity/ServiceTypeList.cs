/*
 * Wraps a list of ServiceType records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class ServiceTypeList
    {
        public IList<ServiceType> ServiceTypeLists { get; set; }
    }
}
