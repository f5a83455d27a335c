/*
 * Creates, reads, searches and deletes supplier records per branch through one database context
 * that each instance creates and owns until it is disposed. Add and update copy the contact,
 * address and location ids field by field from the core Supplier object onto a tblSupplier row,
 * stamp the time and return true, or false after any exception. The list methods filter one branch
 * by a substring of the name, company or code and build new Supplier objects. One list method
 * feeds screens, one exports to a DataTable, and one returns only active suppliers with a combined
 * display name. Uniqueness of code and name is checked by separate calls that callers make before
 * saving.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using Newtonsoft.Json;

namespace DALRETRO.DAL
{
    /// <summary>
    /// Must be disposed after use, because it holds an open database context.
    /// </summary>
    public class SupplierDL : ISupplier, IDisposable
    {
        /// <summary>
        /// Every method uses this same context. A row loaded with Find is tracked by it, so setting
        /// its properties and calling SaveChanges updates it.
        /// </summary>
        private DALRETROEntities _dbContext;
        /// <summary>
        /// Set by Dispose(bool) so that the context is disposed at most once.
        /// </summary>
        private bool disposed = false;

        public SupplierDL()
        {
            _dbContext = new DALRETROEntities();
        }

        // Function to Add a new Supplier
        public bool AddSupplier(Supplier _supplier)
        {
            // Any exception is caught and reported as false, including a database error or an
            // unknown time zone id.
            try
            {
                tblSupplier tblSupplier = new tblSupplier();
                // SupplierPhoto is not copied here; only UpdateSupplier writes it.
                tblSupplier.CompanyName = _supplier.CompanyName;
                tblSupplier.SupplierCode = _supplier.SupplierCode;
                tblSupplier.SupplierName = _supplier.SupplierName;
                tblSupplier.ContactPersonName = _supplier.ContactPersonName;
                tblSupplier.Address = _supplier.Address;
                tblSupplier.CountryId = _supplier.CountryId;
                tblSupplier.StateId = _supplier.StateId;
                tblSupplier.CityId = _supplier.CityId;
                tblSupplier.Zipcode = _supplier.Zipcode;
                tblSupplier.PhoneNo = _supplier.PhoneNo;
                tblSupplier.MobileNo = _supplier.MobileNo;
                tblSupplier.AlternateNo = _supplier.AlternateNo;
                tblSupplier.EmailId = _supplier.EmailId;
                tblSupplier.IdentityProof = _supplier.IdentityProof;
                tblSupplier.IsActive = _supplier.IsActive;
                tblSupplier.Remark = _supplier.Remark;
                tblSupplier.BranchId = _supplier.BranchId;
                tblSupplier.UserId = _supplier.UserId;
                // Takes the local clock and converts it to Central European time before storing it.
                tblSupplier.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // Add only stages the row in the context; SaveChanges sends the insert.
                _dbContext.tblSuppliers.Add(tblSupplier);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Function to Update a Supplier
        public bool UpdateSupplier(Supplier _supplier)
        {
            try
            {
                // Find looks the row up by primary key. When no row has that id it returns null,
                // the first assignment throws, and the catch returns false.
                tblSupplier tblSupplier = _dbContext.tblSuppliers.Find(_supplier.SupplierId);
                tblSupplier.CompanyName = _supplier.CompanyName;
                tblSupplier.SupplierCode = _supplier.SupplierCode;
                tblSupplier.SupplierName = _supplier.SupplierName;
                tblSupplier.ContactPersonName = _supplier.ContactPersonName;
                tblSupplier.Address = _supplier.Address;
                tblSupplier.CountryId = _supplier.CountryId;
                tblSupplier.StateId = _supplier.StateId;
                tblSupplier.CityId = _supplier.CityId;
                tblSupplier.Zipcode = _supplier.Zipcode;
                tblSupplier.PhoneNo = _supplier.PhoneNo;
                tblSupplier.MobileNo = _supplier.MobileNo;
                tblSupplier.AlternateNo = _supplier.AlternateNo;
                tblSupplier.EmailId = _supplier.EmailId;
                tblSupplier.IdentityProof = _supplier.IdentityProof;
                // The photo is overwritten with whatever the caller passes, so a caller that
                // leaves it empty clears the stored photo.
                tblSupplier.SupplierPhoto = _supplier.SupplierPhoto;
                tblSupplier.IsActive = _supplier.IsActive;
                tblSupplier.Remark = _supplier.Remark;
                tblSupplier.BranchId = _supplier.BranchId;
                // UserId and InsertedDateTime are not touched, so the row keeps its creator and
                // creation time. This table records the change time in LastUpdateDateTime.
                tblSupplier.UpdateUserId = _supplier.UpdateUserId;
                tblSupplier.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // SaveChanges writes only the properties the context has seen change on the
                // tracked row.
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Function to Get a Particular Supplier
        public Supplier GetSupplier(int SupplierId)
        {
            // FirstOrDefault gives null when no row has the id. UserId and the audit fields are
            // not copied into the result.
            var result = _dbContext.tblSuppliers.Where(s => s.SupplierId == SupplierId).
              Select(s => new DALRETRO.Core.Entity.Supplier
              {
                  SupplierId = s.SupplierId,
                  CompanyName = s.CompanyName,
                  SupplierCode = s.SupplierCode,
                  SupplierName = s.SupplierName,
                  ContactPersonName = s.ContactPersonName,
                  Address = s.Address,
                  CountryId = s.CountryId,
                  StateId = s.StateId,
                  CityId = s.CityId,
                  Zipcode = s.Zipcode,
                  PhoneNo = s.PhoneNo,
                  MobileNo = s.MobileNo,
                  AlternateNo = s.AlternateNo,
                  EmailId = s.EmailId,
                  IdentityProof = s.IdentityProof,
                  SupplierPhoto = s.SupplierPhoto,
                  IsActive = s.IsActive,
                  Remark = s.Remark,
                  BranchId = s.BranchId,
              }).FirstOrDefault();
            return result;
        }

        // Function to Get Supplier List
        public SupplierList GetSupplierList(string SearchText, int BranchId)
        {
            SupplierList _supplierList = new SupplierList();
            // The search text is matched as a substring of the supplier name, company name or
            // code, within one branch. For example, "fab" keeps a row whose company name contains
            // "Fabrics".
            _supplierList.SupplierLists = _dbContext.tblSuppliers.Where(s => s.BranchId == BranchId &&
            (s.SupplierName.Contains(SearchText) || s.CompanyName.Contains(SearchText)
            || s.SupplierCode.Contains(SearchText))).
              Select(s => new DALRETRO.Core.Entity.Supplier
              {
                  SupplierId = s.SupplierId,
                  CompanyName = s.CompanyName,
                  SupplierCode = s.SupplierCode,
                  SupplierName = s.SupplierName,
                  ContactPersonName = s.ContactPersonName,
                  Address = s.Address,
                  CountryId = s.CountryId,
                  StateId = s.StateId,
                  CityId = s.CityId,
                  Zipcode = s.Zipcode,
                  PhoneNo = s.PhoneNo,
                  MobileNo = s.MobileNo,
                  AlternateNo = s.AlternateNo,
                  EmailId = s.EmailId,
                  IdentityProof = s.IdentityProof,
                  SupplierPhoto = s.SupplierPhoto,
                  IsActive = s.IsActive,
                  Remark = s.Remark,
                  UserId = s.UserId,
                  BranchId = s.BranchId,
              }).
            OrderBy(s => s.CompanyName).ThenBy(s => s.SupplierCode).ThenBy(s => s.SupplierName).ToList();
            // The list is already built here and is empty, not null, when nothing matches.
            return _supplierList;
        }

        // Function to check unique supplier Code
        public bool IsUniqueSupplierCode(string SupplierCode, int SupplierId, int BranchId)
        {
            // An id of 0 marks a supplier that is not yet saved. Any other id leaves that supplier
            // out of the count, so an unchanged code on update is not counted as its own
            // duplicate.
            int supplierCount = 0;
            // when insert new supplier
            if (SupplierId == 0)
            {
                // Both sides are trimmed and lowered before comparing, so a stored "S01 " and an
                // input "s01" count as the same code and the result is false.
                supplierCount = _dbContext.tblSuppliers.Where(s => s.BranchId == BranchId && s.SupplierCode.Trim().ToLower() == SupplierCode.Trim().ToLower()).Count();
                if (supplierCount == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                //checking duplication while update supplier
                supplierCount = _dbContext.tblSuppliers.Where(s => s.BranchId == BranchId && s.SupplierId != SupplierId && s.SupplierCode.Trim().ToLower() == SupplierCode.Trim().ToLower()).Count();
                if (supplierCount == 0)
                    return true;
                else
                    return false;
            }
        }

        // Function to check unique supplier Name
        public bool IsUniqueSupplier(string SupplierName, int SupplierId, int BranchId)
        {
            // Same rule as IsUniqueSupplierCode, applied to the supplier name.
            int supplierCount = 0;
            // when insert new supplier
            if (SupplierId == 0)
            {
                // Both sides are trimmed and lowered, so "Alpha Ltd" and " alpha ltd" clash within
                // the same branch.
                supplierCount = _dbContext.tblSuppliers.Where(s => s.BranchId == BranchId && s.SupplierName.Trim().ToLower() == SupplierName.Trim().ToLower()).Count();
                if (supplierCount == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                //checking duplication while update supplier
                supplierCount = _dbContext.tblSuppliers.Where(s => s.BranchId == BranchId && s.SupplierId != SupplierId && s.SupplierName.Trim().ToLower() == SupplierName.Trim().ToLower()).Count();
                if (supplierCount == 0)
                    return true;
                else
                    return false;
            }
        }

        // Function to get Supplier List
        public DataTable SupplierList_Download(string SearchText, int BranchId)
        {
            SupplierList _supplierList = new SupplierList();
            // Uses the same filter as GetSupplierList but adds the audit fields and leaves out the
            // photo. It sorts only by company and then supplier name.
            _supplierList.SupplierLists  = _dbContext.tblSuppliers.Where(s => s.BranchId == BranchId &&
            (s.SupplierName.Contains(SearchText) || s.CompanyName.Contains(SearchText)
            || s.SupplierCode.Contains(SearchText))).
              Select(s => new DALRETRO.Core.Entity.Supplier
              {
                  SupplierId = s.SupplierId,
                  CompanyName = s.CompanyName,
                  SupplierCode = s.SupplierCode,
                  SupplierName = s.SupplierName,
                  ContactPersonName = s.ContactPersonName,
                  Address = s.Address,
                  CountryId = s.CountryId,
                  StateId = s.StateId,
                  CityId = s.CityId,
                  Zipcode = s.Zipcode,
                  PhoneNo = s.PhoneNo,
                  MobileNo = s.MobileNo,
                  AlternateNo = s.AlternateNo,
                  EmailId = s.EmailId,
                  IdentityProof = s.IdentityProof,
                  IsActive = s.IsActive,
                  Remark = s.Remark,
                  UserId = s.UserId,
                  BranchId = s.BranchId,
                  InsertedDateTime = s.InsertedDateTime,
                  UpdateUserId = s.UpdateUserId,
                  LastUpdateDateTime = s.LastUpdateDateTime
              }).OrderBy(s => s.CompanyName).ThenBy(s => s.SupplierName).ToList();
            // Writing the list to JSON and reading it back as a DataTable gives one column per
            // Supplier property and one row per supplier, in sorted order.
            string SerializedMachineTypeList = JsonConvert.SerializeObject(_supplierList.SupplierLists);
            DataTable dtMachineType = JsonConvert.DeserializeObject<DataTable>(SerializedMachineTypeList);
            return dtMachineType;
        }

        //Function to get Suppliers
        public IEnumerable<Supplier> GetSupplierLists(int BranchId)
        {
            // Returns only active suppliers of the branch, with just the id and a display name.
            // For example, name "Alpha" and code "S01" become "Alpha(S01)".
            return _dbContext.tblSuppliers.Where(s => s.BranchId == BranchId && s.IsActive).Select(s => new DALRETRO.Core.Entity.Supplier
            {
                SupplierId = s.SupplierId,
                SupplierName = s.SupplierName + "(" + s.SupplierCode + ")"
            }).ToList();
        }

        // Function to Delete a Supplier
        public bool DeleteSupplier(int SupplierId)
        {
            try
            {
                // If no row has the id, Remove is given null and throws. A delete that the
                // database refuses also ends as false.
                tblSupplier tblSupplier = _dbContext.tblSuppliers.Find(SupplierId);
                _dbContext.tblSuppliers.Remove(tblSupplier);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The context is released only on the Dispose() path, and the flag makes later calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();
                }
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector not to run a finalizer for this object, since its
            // resources are already released.
            GC.SuppressFinalize(this);
        }
    }
}
