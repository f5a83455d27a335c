/*
 * Stores and reads tax rates for a branch through one Entity Framework context, which each
 * instance creates in its constructor and releases on Dispose. Writes map a Tax onto a tblTax row,
 * stamp the time converted to Central European time and save at once, and any exception is
 * returned as false. Reads turn rows back into Tax objects, filtered by branch and searched by
 * name. IsUniqueTax is meant to run before an add or update to catch a duplicate name and percent.
 * Every call uses the same context, so an instance must not be used after Dispose.
 */
using DALRETRO.DAL.Entity;
using DALRETRO.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Core.Repository;
using Newtonsoft.Json;
using System.Data;

namespace DALRETRO.DAL
{
    public class TaxDL : ITax
    {
        /// <summary>
        /// Shared by every method for the life of the instance and released only through
        /// Dispose(bool).
        /// </summary>
        private DALRETROEntities _dbContext;
        private bool disposed = false;

        public TaxDL()
        {
            _dbContext = new DALRETROEntities();
        }

        public bool AddTax(Tax _tax)
        {
            try
            {
                // UserId records who created the row, and the update fields are left for
                // UpdateTax. If the Windows zone id is not found on the host, the conversion
                // throws, and the catch returns false.
                var _tblTax = new tblTax
                {
                    TaxName = _tax.TaxName,
                    TaxPercent = _tax.TaxPercent,
                    UserId = _tax.UserId,
                    IsActive = _tax.IsActive,
                    BranchId = _tax.BranchId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                };
                _dbContext.tblTaxes.Add(_tblTax);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool UpdateTax(Tax _tax)
        {
            try
            {
                // Find gives null for an unknown id, so the next assignment throws and the catch
                // returns false.
                tblTax _tblTax = _dbContext.tblTaxes.Find(_tax.TaxId);
                _tblTax.TaxName = _tax.TaxName;
                _tblTax.TaxPercent = _tax.TaxPercent;
                _tblTax.IsActive = _tax.IsActive;
                _tblTax.UpdateUserId = _tax.UpdateUserId;
                _tblTax.BranchId = _tblTax.BranchId;
                _tblTax.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Tax GetTax(int TaxId)
        {
            return _dbContext.tblTaxes.Where(s => s.TaxId == TaxId).Select(s => new Tax()
            {
                TaxId = s.TaxId,
                TaxName = s.TaxName,
                TaxPercent = s.TaxPercent,
                BranchId = s.BranchId,
                IsActive = s.IsActive,
            }).FirstOrDefault();
        }

        public TaxList GetTaxList(string SearchText, int BranchId)
        {
            TaxList objTaxList = new TaxList();

            objTaxList.TaxLists = _dbContext.tblTaxes.Where(s => s.BranchId == BranchId && s.TaxName.Contains(SearchText)).Select(s => new Tax()
            {
                TaxId = s.TaxId,
                TaxName = s.TaxName,
                TaxPercent = s.TaxPercent,
                BranchId = s.BranchId,
                IsActive = s.IsActive,
            }).OrderBy(s => s.TaxName).ToList();

            return objTaxList;
        }

        public bool IsUniqueTax(string TaxName, decimal TaxPercent, int TaxId, int BranchId)
        {
            int total = 0;
            // A TaxId of 0 means a new tax; otherwise the row being edited is left out so it
            // cannot clash with itself. For example, saving id 5 as "VAT" at 19 again counts only
            // rows other than 5, so it stays unique. Names match ignoring case and outer spaces,
            // and the percent must match too, so "VAT" at 19 and "VAT" at 7 can both exist.
            if (TaxId == 0)
            {
                total = _dbContext.tblTaxes.Where(s => s.BranchId == BranchId && s.TaxName.Trim().ToLower() == TaxName.Trim().ToLower() && s.TaxPercent == TaxPercent).Count();
            }
            else
            {
                total = _dbContext.tblTaxes.Where(s => s.BranchId == BranchId && s.TaxId != TaxId && s.TaxName.Trim().ToLower() == TaxName.Trim().ToLower() && s.TaxPercent == TaxPercent).Count();
            }
            if (total == 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public bool DeleteTax(int TaxId)
        {
            try
            {
                tblTax _tblTax = _dbContext.tblTaxes.Find(TaxId);
                _dbContext.tblTaxes.Remove(_tblTax);
                _dbContext.SaveChanges();
                return true;

            }
            catch
            {
                return false;
            }
        }

        public DataTable TaxList_Download(string SearchText, int BranchId)
        {
            TaxList objTaxList = new TaxList();

            // Same filter as GetTaxList, but it adds the audit columns and sorts by name and then
            // by percent.
            objTaxList.TaxLists = _dbContext.tblTaxes.Where(s => s.BranchId == BranchId && s.TaxName.Contains(SearchText)).Select(s => new Tax()
            {
                TaxId = s.TaxId,
                TaxName = s.TaxName,
                TaxPercent = s.TaxPercent,
                BranchId = s.BranchId,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                LastUpdateDateTime = s.LastUpdateDateTime
            }).OrderBy(s => s.TaxName).ThenBy(s => s.TaxPercent).ToList();

            // The list goes through JSON so that Json.NET can build a DataTable with one column
            // per serialized Tax property.
            String JsonString = JsonConvert.SerializeObject(objTaxList.TaxLists);
            var _Table = JsonConvert.DeserializeObject<DataTable>(JsonString);
            return _Table;


        }

        public IEnumerable<Tax> FillTaxList(int BranchId)
        {
            // Only the branch's active taxes are returned. TaxName is replaced by a label of the
            // name followed by the percent in parentheses, and the list is sorted by that label.
            var result = _dbContext.tblTaxes.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new Tax()
            {
                TaxId = s.TaxId,
                TaxName = s.TaxName + " (" + s.TaxPercent + ")",
            }).OrderBy(s => s.TaxName).ToList();
            return result;
        }



        /// <summary>
        /// The flag makes repeat calls harmless, and the context is disposed only when called with
        /// true from Dispose().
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
            GC.SuppressFinalize(this);
        }
    }
}
