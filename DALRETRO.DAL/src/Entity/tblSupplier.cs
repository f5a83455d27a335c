/*
 * Supplier record with code, company and contact names, phone numbers, email, address and region
 * ids, document fields, remark, active flag, branch, audit fields and the products it supplies.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblSupplier
    {
        public tblSupplier()
        {
            // The product set starts empty, so it is non-null on a new supplier and holds each
            // added instance once.
            this.tblProducts = new HashSet<tblProduct>();
        }
    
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
        /// CountryId, StateId and CityId are nullable, so an address can be saved without any of
        /// them.
        /// </summary>
        public Nullable<int> CountryId { get; set; }
        public Nullable<int> StateId { get; set; }
        public Nullable<int> CityId { get; set; }
        public string Zipcode { get; set; }
        public string IdentityProof { get; set; }
        public string ContractPaper { get; set; }
        public string SupplierPhoto { get; set; }
        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblProduct> tblProducts { get; set; }
    }
}
