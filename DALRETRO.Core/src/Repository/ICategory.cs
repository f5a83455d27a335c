/*
 * Declares category data access: add, update, delete, fetch one, search a branch, export a
 * DataTable, and check a name is unique in a branch. An overload returns all of a branch's
 * categories.
 */
using System;
using System.Collections.Generic;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface ICategory : IDisposable
    {
        bool AddCategory(Category _Category);
        bool UpdateCategory(Category _Category);
        Category GetCategory(int CategoryId);
        CategoryList GetCategoryList(string SearchText, int BranchId);
        bool IsUniqueCategory(string CategoryName, int CategoryId, int BranchId);
        bool DeleteCategory(int CategoryId);
        DataTable CategoryList_Download(string SearchText, int BranchId);
        IEnumerable<Category> GetCategoryList(int BranchId);

    }
}
