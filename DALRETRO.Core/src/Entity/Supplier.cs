/*
 * Holds a supplier: code, company and supplier names, contact person, three phone numbers, email,
 * address with country, state, city and zip, photo, identity proof, remark, active flag, branch
 * and audit fields.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Supplier
    {
        public int SupplierId { get; set; }
        public string SupplierCode { get; set; }
        public string CompanyName { get; set; }
        public string SupplierName { get; set; }
        public string ContactPersonName { get; set; }
        public string PhoneNo { get; set; }
        public string MobileNo { get; set; }
        public string AlternateNo { get; set; }
        public string EmailId { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Country, state and city ids are nullable, so an address may leave any of them unset.
        /// </summary>
        public Nullable<int> CountryId { get; set; }
        public Nullable<int> StateId { get; set; }
        public Nullable<int> CityId { get; set; }
        public string Zipcode { get; set; }
        /// <summary>
        /// SupplierPhoto and IdentityProof are plain strings, and this class sets no format for
        /// what they hold.
        /// </summary>
        public string SupplierPhoto { get; set; }
        public string IdentityProof { get; set; }
        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
