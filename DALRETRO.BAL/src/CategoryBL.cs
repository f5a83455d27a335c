/*
 * Wraps category maintenance. Each CategoryBL builds its own CategoryDL, and every method forwards
 * its arguments through ICategory and returns the result unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class CategoryBL
    {
        private ICategory _Category;

        public CategoryBL()
        {
            this._Category = new CategoryDL();
        }

        public bool AddCategory(Category _Categories)
        {
            return _Category.AddCategory(_Categories);
        }

        public bool UpdateCategory(Category _Categories)
        {
            return _Category.UpdateCategory(_Categories);
        }

        public Category GetCategory(int CategoryId)
        {
            return _Category.GetCategory(CategoryId);
        }

        /// <summary>
        /// Paired with the GetCategoryList(int) overload, and C# picks between them by argument
        /// list. GetCategoryList(text, 5) lands here, while GetCategoryList(5) returns the plain
        /// IEnumerable&lt;Category&gt; instead.
        /// </summary>
        public CategoryList GetCategoryList(string SearchText, int BranchId)
        {
            return _Category.GetCategoryList(SearchText, BranchId);
        }

        /// <summary>
        /// The branch id travels with the name and the category id, and the data layer's bool comes
        /// back directly.
        /// </summary>
        public bool IsUniqueCategory(string CategoryName, int CategoryId, int BranchId)
        {
            return _Category.IsUniqueCategory(CategoryName, CategoryId, BranchId);
        }

        public bool DeleteCategory(int CategoryId)
        {
            return _Category.DeleteCategory(CategoryId);
        }

        public System.Data.DataTable CategoryList_Download(string SearchText, int BranchId)
        {
            return _Category.CategoryList_Download(SearchText, BranchId);
        }

        public IEnumerable<Category> GetCategoryList(int BranchId)
        {
            return _Category.GetCategoryList(BranchId);
        }
    }
}
