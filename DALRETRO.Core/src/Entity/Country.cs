/*
 * Holds a country with a name, active flag and audit fields. Unlike most lookup types here it has
 * no BranchId, and it has no logic.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Country
    {
        public int CountryId
        {
            get;
            set;
        }
        public string CountryName
        {
            get;
            set;
        }
        public bool IsActive
        {
            get;
            set;
        }
        public int? UserId
        {
            get;
            set;
        }
        public DateTime? InsertedDateTime
        {
            get;
            set;
        }
        public int? UpdateUserId
        {
            get;
            set;
        }
        public DateTime? LastUpdateDateTime
        {
            get;
            set;
        }
    }

    
}
