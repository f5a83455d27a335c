/*
 * Wraps a list of LicenseType items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class LicenseTypeList
    {
        public IList<LicenseType> LicenseTypeLists
        {
            get;
            set;
        }
    }
}
