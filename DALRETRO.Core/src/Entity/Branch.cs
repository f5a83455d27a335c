/*
 * Holds a branch: name, address, optional country, state and city ids, zip code, active flag,
 * audit fields, and the country, state and city names for display. It is a plain data holder with
 * no behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Branch
    {
        public int BranchId
        {
            get;
            set;
        }
        public string BranchName
        {
            get;
            set;
        }
        public string Address
        {
            get;
            set;
        }
        /// <summary>
        /// The location ids are nullable, so a branch may have none set. The name strings beside
        /// them are filled separately and are not kept in step.
        /// </summary>
        public int? CountryId
        {
            get;
            set;
        }
        public int? StateId
        {
            get;
            set;
        }
        public int? CityId
        {
            get;
            set;
        }
        public string Zipcode
        {
            get;
            set;
        }
        /// <summary>
        /// IsActive defaults to false, so a new instance reads as inactive until set.
        /// </summary>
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
        public string CityName
        {
            get;
            set;
        }
    }

    
}
