/*
 * Holds a company's registration number, name, contact person, three address lines, optional
 * country, state and city ids, and zip code. It also holds phone, mobile and fax numbers, email,
 * URL, GSTNo, PANNo and audit fields. All contact values are plain strings with no format checks,
 * and the class has no behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Company
    {
        public int CompanyId
        {
            get;
            set;
        }
        public string RegistrationNo
        {
            get;
            set;
        }
        public string CompanyName
        {
            get;
            set;
        }
        public string ContactPerson
        {
            get;
            set;
        }
        /// <summary>
        /// Address1, Address2 and Address3 are separate strings; nothing here joins them, so any
        /// display must combine them itself.
        /// </summary>
        public string Address1
        {
            get;
            set;
        }
        public string Address2
        {
            get;
            set;
        }
        public string Address3
        {
            get;
            set;
        }
        /// <summary>
        /// The location ids are nullable, and there are no name fields beside them here, unlike
        /// Branch.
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
        public string PhoneNo
        {
            get;
            set;
        }
        public string MobileNo
        {
            get;
            set;
        }
        public string AlternateMobileNo
        {
            get;
            set;
        }
        public string FaxNo
        {
            get;
            set;
        }
        public string EmailId
        {
            get;
            set;
        }
        public string URL
        {
            get;
            set;
        }
        public string GSTNo
        {
            get;
            set;
        }
        public string PANNo
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike most types here, Company has no BranchId or IsActive property.
        /// </summary>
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
        public DateTime? UpdateDateTime
        {
            get;
            set;
        }
    }

    
}
