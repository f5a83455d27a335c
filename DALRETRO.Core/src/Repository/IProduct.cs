/*
 * Declares a disposable contract for branch-scoped products. It has bool-returning writes, text
 * search, separate name and code uniqueness checks, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;
    public interface IProduct : IDisposable
    {
        #region Product
        bool AddProduct(Product _Product);
        bool UpdateProduct(Product _Product);
        Product GetProduct(int ProductId);
        ProductList GetProductList(string SearchText, int BranchId);
        /// <summary>
        /// Name and code each get their own check with the same argument layout, so a caller
        /// wanting both must call both.
        /// </summary>
        bool IsUniqueProductName(string ProductName, int ProductId, int BranchId);
        bool IsUniqueProductCode(string ProductCode, int ProductId, int BranchId);
        bool DeleteProduct(int ProductId);
        DataTable ProductList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Lacks the List suffix but returns a sequence of Product for one branch.
        /// </summary>
        IEnumerable<Product> FillProduct(int BranchId);
        #endregion
    }
}
