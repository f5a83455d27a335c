/*
 * Entity for the company profile: registration and tax numbers, contact person, three address
 * lines, optional country, state and city ids, phone, fax, email, web address and a logo value,
 * with audit stamps. The location ids carry no navigation properties, so their names come from
 * separate lookups.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public partial class tblCompany
    {
        public int CompanyId { get; set; }
        public string RegistrationNo { get; set; }
        public string CompanyName { get; set; }
        public string ContactPerson { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public Nullable<int> CountryId { get; set; }
        public Nullable<int> StateId { get; set; }
        public Nullable<int> CityId { get; set; }
        public string Zipcode { get; set; }
        public string PhoneNo { get; set; }
        public string MobileNo { get; set; }
        public string AlternateMobileNo { get; set; }
        public string FaxNo { get; set; }
        public string EmailId { get; set; }
        public string URL { get; set; }
        public string GSTNo { get; set; }
        public string PANNo { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public string CompanyLogo { get; set; }
    }
}
