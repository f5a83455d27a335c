/*
 * Forwards brand operations to a BrandDL owned by each BrandBL instance, returning every IBrand
 * result as received.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class BrandBL
    {
        private IBrand _Brand;

        public BrandBL()
        {
            this._Brand = new BrandDL();
        }

        public bool AddBrand(Brand _Brands)
        {
            return _Brand.AddBrand(_Brands);
        }

        public bool UpdateBrand(Brand _Brands)
        {
            return _Brand.UpdateBrand(_Brands);
        }

        public Brand GetBrand(int BrandId)
        {
            return _Brand.GetBrand(BrandId);
        }

        /// <summary>
        /// Overloaded with GetBrandList(int) below. A call with search text and a branch id
        /// resolves here and returns a BrandList, while a call with only a branch id returns
        /// IEnumerable&lt;Brand&gt;.
        /// </summary>
        public BrandList GetBrandList(string SearchText, int BranchId)
        {
            return _Brand.GetBrandList(SearchText, BranchId);
        }

        /// <summary>
        /// Forwards the name, brand id and branch id in that order, and returns the data layer's
        /// bool untouched.
        /// </summary>
        public bool IsUniqueBrand(string BrandName, int BrandId, int BranchId)
        {
            return _Brand.IsUniqueBrand(BrandName, BrandId, BranchId);
        }

        public bool DeleteBrand(int BrandId)
        {
            return _Brand.DeleteBrand(BrandId);
        }

        public System.Data.DataTable BrandList_Download(string SearchText, int BranchId)
        {
            return _Brand.BrandList_Download(SearchText, BranchId);
        }

        public IEnumerable<Brand> GetBrandList(int BranchId)
        {
            return _Brand.GetBrandList(BranchId);
        }
    }
}
