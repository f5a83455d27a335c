/*
 * Holds a city with its state id, name, active flag, branch id and audit fields, plus country and
 * state names for display; no logic is attached.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class City
    {
        public int CityId
        {
            get;
            set;
        }
        /// <summary>
        /// StateId is non-nullable here and reads 0 when unset. There is no CountryId, although
        /// CountryName is carried for display.
        /// </summary>
        public int StateId
        {
            get;
            set;
        }
        public string CityName
        {
            get;
            set;
        }
        public bool IsActive
        {
            get;
            set;
        }
        public int BranchId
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
        public string CountryName
        {
            get;
            set;
        }
        public string StateName
        {
            get;
            set;
        }
    }

    
}
