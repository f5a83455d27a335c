/*
 * Handles category rows scoped to a branch, each carrying a code beside its name, through one
 * DALRETROEntities context per instance that Dispose releases. Writes copy a Category onto a
 * tblCategory entity, stamp the time converted to Central European Standard Time and return false
 * on any exception. Reads project rows back into Category objects: search matches name, code or
 * description, and the lists sort by code and then by name. The picker list shows name and code
 * together, and the uniqueness check compares names only, within one branch. The download converts
 * its list to a DataTable through a JSON round trip.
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
    public class CategoryDL : ICategory, IDisposable
    {

        DALRETROEntities _dbContext;
        private bool disposed = false;

        public CategoryDL()
        {
            _dbContext = new DALRETROEntities();
        }

        public bool AddCategory(Category _Category)
        {
            try
            {
                // CategoryId is not copied from the input, so any id the caller set is ignored
                // here; UserId and InsertedDateTime are written only on insert.
                tblCategory _tblCategory = new tblCategory
                {
                    CategoryName = _Category.CategoryName,
                    CategoryCode = _Category.CategoryCode,
                    Description = _Category.Description,
                    IsActive = _Category.IsActive,
                    BranchId = _Category.BranchId,
                    UserId = _Category.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };
                // Queued in the shared context and written by SaveChanges; if that throws, the
                // entity stays queued in this instance.
                _dbContext.tblCategories.Add(_tblCategory);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateCategory(Category _Category)
        {
            try
            {
                // A missing id leaves b null and the next line throws, giving false. The id itself
                // is not reassigned, but BranchId is, so an update can move a category to another
                // branch.
                var b = _dbContext.tblCategories.Find(_Category.CategoryId);
                b.CategoryName = _Category.CategoryName;
                b.CategoryCode = _Category.CategoryCode;
                b.Description = _Category.Description;
                b.IsActive = _Category.IsActive;
                b.BranchId = _Category.BranchId;
                b.UpdateUserId = _Category.UpdateUserId;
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
        /// Returns null when no category has the id, without checking which branch it belongs to.
        /// </summary>
        public Category GetCategory(int CategoryId)
        {
            return (from s in _dbContext.tblCategories
                    where s.CategoryId == CategoryId
                    select new Category
                    {
                        CategoryId = s.CategoryId,
                        CategoryName = s.CategoryName,
                        CategoryCode = s.CategoryCode,
                        Description = s.Description,
                        IsActive = s.IsActive,
                        BranchId = s.BranchId,
                    }).FirstOrDefault();
        }
        public CategoryList GetCategoryList(string SearchText, int BranchId)
        {
            CategoryList _CategoryList = new CategoryList();
            // Codes sort as text before names, so "10" comes before "9" and "A10" before "B02";
            // rows with equal codes fall back to name order. A null description or code fails its
            // own Contains test in SQL, leaving the other fields to match.
            _CategoryList.CategoryLists = (from s in _dbContext.tblCategories
                                           where (s.BranchId == BranchId && (s.CategoryName.Contains(SearchText) || s.CategoryCode.Contains(SearchText) || s.Description.Contains(SearchText)))
                                           select new Category
                                           {
                                               CategoryId = s.CategoryId,
                                               CategoryName = s.CategoryName,
                                               CategoryCode = s.CategoryCode,
                                               Description = s.Description,
                                               IsActive = s.IsActive,
                                               BranchId = s.BranchId,
                                           }
                                                    ).OrderBy(s => s.CategoryCode).ThenBy(s => s.CategoryName).ToList();

            return _CategoryList;
        }
        /// <summary>
        /// Only the name is checked for duplicates, so two categories in a branch may share a code.
        /// Both sides are trimmed and lower-cased; CategoryId 0 checks a new category against its
        /// whole branch, and any other id skips its own row.
        /// </summary>
        public bool IsUniqueCategory(string CategoryName, int CategoryId, int BranchId)
        {
            int _Count = 0;
            if (CategoryId == 0)
            {
                _Count = (from d in _dbContext.tblCategories
                          where d.BranchId == BranchId && d.CategoryName.Trim().ToLower() == CategoryName.Trim().ToLower()
                          select d).Count();
                if (_Count == 0)
                    return true;
            }
            else
            {
                _Count = (from d in _dbContext.tblCategories
                          where d.BranchId == BranchId && d.CategoryId != CategoryId && d.CategoryName.Trim().ToLower() == CategoryName.Trim().ToLower()
                          select d).Count();
                if (_Count == 0)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Uses the same filter and code-then-name order as the text search, adds the audit fields,
        /// and returns null after printing the message if anything throws.
        /// </summary>
        public DataTable CategoryList_Download(string SearchText, int BranchId)
        {
            try
            {
                CategoryList _CategoryList = new CategoryList();
                _CategoryList.CategoryLists = (from s in _dbContext.tblCategories
                                               where (s.BranchId == BranchId && (s.CategoryCode.Contains(SearchText) || s.CategoryName.Contains(SearchText) || s.Description.Contains(SearchText)))
                                               select new Category
                                               {
                                                   CategoryId = s.CategoryId,
                                                   CategoryName = s.CategoryName,
                                                   CategoryCode = s.CategoryCode,
                                                   Description = s.Description,
                                                   IsActive = s.IsActive,
                                                   BranchId = s.BranchId,
                                                   UserId = s.UserId,
                                                   InsertedDateTime = s.InsertedDateTime,
                                                   UpdateUserId = s.UpdateUserId,
                                                   LastUpdateDateTime = s.LastUpdateDateTime,

                                               }).OrderBy(s => s.CategoryCode).ThenBy(s => s.CategoryName).ToList();


                string serializer = JsonConvert.SerializeObject(_CategoryList.CategoryLists);
                // Json.NET makes one column per serialized Category property, typed from the first
                // row; an empty list yields a table with no columns.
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
        /// Returns only active categories of the branch, with CategoryName built as name then code
        /// in brackets, e.g. name "Drinks" and code "DR" give "Drinks(DR)". The list is sorted by
        /// that combined text.
        /// </summary>
        public IEnumerable<Category> GetCategoryList(int BranchId)
        {
            return (from s in _dbContext.tblCategories
                    where (s.BranchId == BranchId && s.IsActive == true)
                    select new Category
                    {
                        CategoryId = s.CategoryId,
                        CategoryName = s.CategoryName + "(" + s.CategoryCode + ")"
                    }

                        ).OrderBy(s => s.CategoryName).ToList();
        }
        public bool DeleteCategory(int CategoryId)
        {
            try
            {
                // A missing id gives null from Find, so Remove throws and false is returned; any
                // failure in SaveChanges also returns false.
                var b = _dbContext.tblCategories.Find(CategoryId);
                _dbContext.tblCategories.Remove(b);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// The context is released only on the first call with disposing true; later calls change
        /// nothing.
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

            // Runs the cleanup and then stops the runtime from finalizing an object that is
            // already cleaned up.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
