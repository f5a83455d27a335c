/*
 * Wraps a list of InsuranceType items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class InsuranceTypeList
    {
        public IList<InsuranceType> InsuranceTypeLists
        {
            get;
            set;
        }
    }
}
