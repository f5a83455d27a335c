/*
 * Manages brand rows that each belong to a branch, through one DALRETROEntities context held for
 * the life of the instance and released by Dispose. Add and update copy a Brand onto a tblBrand
 * entity, stamp the time converted to Central European Standard Time and save, returning false on
 * any exception. The list, download, uniqueness and picker queries filter on BranchId. The search
 * list and the download match the text in name or description, and a second GetBrandList overload
 * returns only active brands with id and name. The download converts its list to a DataTable
 * through a JSON round trip.
 */
#region Using Namespaces
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using System.Transactions;
using System.Web;
#endregion

namespace DALRETRO.DAL
{
    public class BrandDL : IBrand, IDisposable
    {

        DALRETROEntities _dbContext;
        private bool disposed = false;

        public BrandDL()
        {
            _dbContext = new DALRETROEntities();
        }

        public bool AddBrand(Brand _Brand)
        {
            try
            {
                // UserId and InsertedDateTime are set only here; later updates touch UpdateUserId
                // and LastUpdateDateTime instead, so the original creator and time are kept.
                tblBrand _tblBrand = new tblBrand
                {
                    BrandId = _Brand.BrandId,
                    BrandName = _Brand.BrandName,
                    Description = _Brand.Description,
                    IsActive = _Brand.IsActive,
                    BranchId = _Brand.BranchId,
                    UserId = _Brand.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };
                // Queued in the shared context until SaveChanges; if saving throws, the entity
                // stays queued in this instance.
                _dbContext.tblBrands.Add(_tblBrand);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateBrand(Brand _Brand)
        {
            try
            {
                // If no brand has this id, Find returns null and the next assignment throws,
                // giving false. BranchId is overwritten too, so an update can move a brand to
                // another branch.
                var b = _dbContext.tblBrands.Find(_Brand.BrandId);
                b.BrandId = _Brand.BrandId;
                b.BrandName = _Brand.BrandName;
                b.Description = _Brand.Description;
                b.IsActive = _Brand.IsActive;
                b.BranchId = _Brand.BranchId;
                b.UpdateUserId = _Brand.UpdateUserId;
                b.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns null when no brand has the id; the branch is not checked, so a brand of any
        /// branch can be read by its id.
        /// </summary>
        public Brand GetBrand(int BrandId)
        {
            return (from s in _dbContext.tblBrands
                    where s.BrandId == BrandId
                    select new Brand
                    {
                        BrandId = s.BrandId,
                        BrandName = s.BrandName,
                        Description = s.Description,
                        IsActive = s.IsActive,
                        BranchId = s.BranchId,
                    }).FirstOrDefault();
        }
        public BrandList GetBrandList(string SearchText, int BranchId)
        {
            BrandList _BrandList = new BrandList();
            // Text matches if it occurs in the name or in the description; a null description
            // fails its Contains test in SQL, so such a brand shows only when its name matches.
            _BrandList.BrandLists = (from s in _dbContext.tblBrands
                                     where (s.BranchId == BranchId && (s.BrandName.Contains(SearchText) || s.Description.Contains(SearchText)))
                                     select new Brand
                                     {
                                         BrandId = s.BrandId,
                                         BrandName = s.BrandName,
                                         Description = s.Description,
                                         IsActive = s.IsActive,
                                         BranchId = s.BranchId,
                                     }
                                                    ).OrderBy(s => s.BrandName).ToList();

            return _BrandList;
        }
        /// <summary>
        /// Uniqueness is per branch, so the same name may exist in two branches. A BrandId of 0
        /// checks a new brand against all brands of its branch, otherwise the brand's own row is
        /// skipped; names are trimmed and lower-cased, so "Acme " equals "acme".
        /// </summary>
        public bool IsUniqueBrand(string BrandName, int BrandId, int BranchId)
        {
            int _Count = 0;
            if (BrandId == 0)
            {
                _Count = (from d in _dbContext.tblBrands
                          where d.BranchId == BranchId && d.BrandName.Trim().ToLower() == BrandName.Trim().ToLower()
                          select d).Count();
                if (_Count == 0)
                    return true;
            }
            else
            {
                _Count = (from d in _dbContext.tblBrands
                          where d.BranchId == BranchId && d.BrandId != BrandId && d.BrandName.Trim().ToLower() == BrandName.Trim().ToLower()
                          select d).Count();
                if (_Count == 0)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Uses the same filter and order as the text search, adds the audit fields, and returns
        /// null after printing the message if anything throws.
        /// </summary>
        public DataTable BrandList_Download(string SearchText, int BranchId)
        {
            try
            {
                BrandList _BrandList = new BrandList();
                _BrandList.BrandLists = (from s in _dbContext.tblBrands
                                         where (s.BranchId == BranchId && (s.BrandName.Contains(SearchText) || s.Description.Contains(SearchText)))
                                         select new Brand
                                         {
                                             BrandId = s.BrandId,
                                             BrandName = s.BrandName,
                                             Description = s.Description,
                                             IsActive = s.IsActive,
                                             BranchId = s.BranchId,
                                             UserId = s.UserId,
                                             InsertedDateTime = s.InsertedDateTime,
                                             UpdateUserId = s.UpdateUserId,
                                             LastUpdateDateTime = s.LastUpdateDateTime
                                         }
                                        ).OrderBy(s => s.BrandName).ToList();


                string serializer = JsonConvert.SerializeObject(_BrandList.BrandLists);
                // Column types come from the first row's values, as in the branch download; an
                // empty list gives a table with no columns.
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(serializer);
                return dt;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Leaves out inactive brands and fills only id and name, so the result suits a selection
        /// list rather than editing.
        /// </summary>
        public IEnumerable<Brand> GetBrandList(int BranchId)
        {
            return (from s in _dbContext.tblBrands
                    where (s.BranchId == BranchId && s.IsActive == true)
                    select new Brand
                    {
                        BrandId = s.BrandId,
                        BrandName = s.BrandName,
                    }
                        ).OrderBy(s => s.BrandName).ToList();

        }
        public bool DeleteBrand(int BrandId)
        {
            try
            {
                // A missing id gives null from Find, so Remove throws and false is returned; any
                // failure in SaveChanges also returns false.
                var b = _dbContext.tblBrands.Find(BrandId);
                _dbContext.tblBrands.Remove(b);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// The context is disposed only on the first call and only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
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
