/*
 * Declares brand data access: add, update, delete, fetch one, search a branch, export a DataTable,
 * and check that a name is unique in a branch. An overload lists a branch's brands.
 */
using System;
using System.Collections.Generic;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface IBrand : IDisposable
    {
        bool AddBrand(Brand _Brands);
        bool UpdateBrand(Brand _Brands);
        Brand GetBrand(int BrandId);
        BrandList GetBrandList(string SearchText, int BranchId);
        bool IsUniqueBrand(string BrandName, int BrandId, int BranchId);
        bool DeleteBrand(int BrandId);
        DataTable BrandList_Download(string SearchText, int BranchId);
        IEnumerable<Brand> GetBrandList(int BranchId);
    }
}
