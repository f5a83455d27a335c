/*
 * Relays product operations to a ProductDL through IProduct, with arguments and results untouched.
 * Uniqueness is checked separately for the product name and the product code, so a caller that
 * needs both must call both. The list, download and fill methods share the branch filter. This
 * layer adds no checks or error handling.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class ProductBL
    {

        IProduct _Product;
        public ProductBL()
        {
            // The only dependency, fixed at construction with no injection point.
            _Product = new ProductDL();
        }

        public bool AddProduct(Product _Products)
        {
            return _Product.AddProduct(_Products);
        }

        public bool UpdateProduct(Product _Products)
        {
            return _Product.UpdateProduct(_Products);
        }

        public Product GetProduct(int ProductId)
        {
            return _Product.GetProduct(ProductId);
        }

        public ProductList GetProductList(string SearchText, int BranchId)
        {
            return _Product.GetProductList(SearchText, BranchId);
        }

        /// <summary>
        /// Checks the name only; a duplicate code is not caught here, so use IsUniqueProductCode as
        /// well.
        /// </summary>
        public bool IsUniqueProductName(string ProductName, int ProductId, int BranchId)
        {
           return _Product.IsUniqueProductName(ProductName, ProductId, BranchId);
 
        }

        /// <summary>
        /// Same argument order as the name check: value, product id, branch. The ints can be
        /// swapped without a compile error.
        /// </summary>
        public bool IsUniqueProductCode(string ProductCode, int ProductId, int BranchId)
        {
            return _Product.IsUniqueProductCode(ProductCode, ProductId, BranchId);

        }

        public bool DeleteProduct(int ProductId)
        {
            return _Product.DeleteProduct(ProductId);
        }

        public DataTable ProductList_Download(string SearchText, int BranchId)
        {
            return _Product.ProductList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// Branch-only sequence with no search text.
        /// </summary>
        public IEnumerable<Product> FillProduct(int BranchId)
        {
            return _Product.FillProduct(BranchId);
        }
    }
}
