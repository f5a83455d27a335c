/*
 * Adds, edits, looks up, lists and deletes products of a branch through one Entity Framework
 * context that each instance creates in its constructor and releases in Dispose. The write methods
 * copy fields between the Core Product object and the tblProduct row, save at once and return
 * false on any exception. IsUniqueProductName and IsUniqueProductCode compare trimmed, lower-cased
 * values within one branch and, when editing, skip the product's own row, so they can be run
 * before AddProduct or UpdateProduct. The list methods filter by branch and search text, and
 * ProductList_Download turns the result into a DataTable through a JSON round trip.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DALRETRO.DAL
{
    /// <summary>
    /// All methods share the one _dbContext field, so an instance is unusable once Dispose has run.
    /// </summary>
    public class ProductDL : IProduct, IDisposable
    {
        #region For Dispose
        /// <summary>
        /// Created in the constructor and released only by Dispose(true); rows loaded through it
        /// stay tracked for later calls on the same instance.
        /// </summary>
        private DALRETROEntities _dbContext;
        /// <summary>
        /// Set after the first Dispose so that a second call does not dispose the context again.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProductDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #endregion

        #region AddProduct
        /// <summary>
        /// AddProduct
        /// </summary>
        /// <param name="_Product"></param>
        /// <returns></returns>
        public bool AddProduct(Product _Product)
        {
            // This method does not check the name or code for uniqueness; IsUniqueProductName and
            // IsUniqueProductCode do that separately.
            try
            {
                tblProduct _tblProduct = new tblProduct();
                _tblProduct.ProductName = _Product.ProductName;
                _tblProduct.ProductCode = _Product.ProductCode;
                _tblProduct.CategoryId = _Product.CategoryId;
                _tblProduct.SupplierId = _Product.SupplierId;
                _tblProduct.ContractNumber = _Product.ContractNumber;
                _tblProduct.BrandId = _Product.BrandId;
                _tblProduct.Description = _Product.Description;
                _tblProduct.ProductPrice = _Product.ProductPrice;
                _tblProduct.PurchasePrice = _Product.PurchasePrice;
                _tblProduct.SalePrice = _Product.SalePrice;
                _tblProduct.MinimumStock = _Product.MinimumStock;
                _tblProduct.ReorderQuantity = _Product.ReorderQuantity;
                _tblProduct.IsReorder = _Product.IsReorder;
                _tblProduct.IsActive = _Product.IsActive;
                _tblProduct.UserId = _Product.UserId;
                _tblProduct.BranchId = _Product.BranchId;
                // If the system does not know this zone id the conversion throws and the method
                // returns false. Only inserts set UserId and InsertedDateTime; UpdateProduct
                // writes the update pair instead.
                _tblProduct.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.tblProducts.Add(_tblProduct);
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                // Any failure, including one raised by SaveChanges, becomes false and the
                // exception is discarded.
                return false;
            }
        }
        #endregion

        #region UpdateProduct
        /// <summary>
        /// UpdateProduct
        /// </summary>
        /// <param name="_Product"></param>
        /// <returns></returns>
        public bool UpdateProduct(Product _Product)
        {
            try
            {
                // Find returns the tracked row, or null for an unknown ProductId, in which case
                // the next assignment throws and the method returns false. As the row is tracked,
                // SaveChanges writes only the columns whose values changed.
                tblProduct _tblProduct = _dbContext.tblProducts.Find(_Product.ProductId);
                _tblProduct.ProductName = _Product.ProductName;
                _tblProduct.ProductCode = _Product.ProductCode;
                _tblProduct.CategoryId = _Product.CategoryId;
                _tblProduct.SupplierId = _Product.SupplierId;
                _tblProduct.ContractNumber = _Product.ContractNumber;
                _tblProduct.BrandId = _Product.BrandId;
                _tblProduct.Description = _Product.Description;
                _tblProduct.ProductPrice = _Product.ProductPrice;
                _tblProduct.PurchasePrice = _Product.PurchasePrice;
                _tblProduct.SalePrice = _Product.SalePrice;
                _tblProduct.MinimumStock = _Product.MinimumStock;
                _tblProduct.ReorderQuantity = _Product.ReorderQuantity;
                _tblProduct.IsReorder = _Product.IsReorder;
                _tblProduct.IsActive = _Product.IsActive;
                _tblProduct.UpdateUserId = _Product.UpdateUserId;
                // BranchId is overwritten like the other fields, so an update can move a product
                // to another branch; UserId and InsertedDateTime are left as stored.
                _tblProduct.BranchId = _Product.BranchId;
                _tblProduct.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // No uniqueness check happens here either; a name or code clash is caught only if
                // the database itself rejects it, and then the method returns false.
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region GetProduct
        /// <summary>
        /// GetProduct
        /// </summary>
        /// <param name="ProductId"></param>
        /// <returns></returns>
        public Product GetProduct(int ProductId)
        {
            // The projection runs inside the query, so only these columns are read and the result
            // is not tracked. An unknown id gives null, and the audit fields stay unset.
            return _dbContext.tblProducts
                    .Where(s => s.ProductId == ProductId)
                    .Select(s => new Product()
                    {
                        ProductId = s.ProductId,
                        SupplierId = s.SupplierId,
                        ContractNumber = s.ContractNumber,
                        BranchId = s.BranchId,
                        ProductName = s.ProductName,
                        ProductCode = s.ProductCode,
                        CategoryId = s.CategoryId,
                        BrandId = s.BrandId,
                        Description = s.Description,
                        ProductPrice = s.ProductPrice,
                        PurchasePrice = s.PurchasePrice,
                        SalePrice = s.SalePrice,
                        MinimumStock = s.MinimumStock,
                        ReorderQuantity = s.ReorderQuantity,
                        IsReorder = s.IsReorder,
                        IsActive = s.IsActive,
                    }).FirstOrDefault();
        }
        #endregion

        #region IsUniqueProductName
        /// <summary>
        /// IsUniqueProductName
        /// </summary>
        /// <param name="ProductName"></param>
        /// <param name="ProductId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public bool IsUniqueProductName(string ProductName, int ProductId, int BranchId)
        {
            int cnt = 0;
            // ProductId 0 means a product not yet saved, so every product of the branch counts.
            // Any other id skips that product's own row, so saving it with an unchanged name still
            // passes.
            if (ProductId == 0)
            {
                // Both sides are trimmed and lower-cased inside the query, so ' Widget ' and
                // 'widget' count as the same name and give a count of 1 and a result of false.
                cnt = _dbContext.tblProducts.Where(s => s.BranchId == BranchId && s.ProductName.Trim().ToLower() == ProductName.Trim().ToLower()).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            else
            {
                cnt = _dbContext.tblProducts.Where(s => s.BranchId == BranchId && s.ProductId != ProductId && s.ProductName.Trim().ToLower() == ProductName.Trim().ToLower()).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            // Reached only when the count was above zero, meaning another product of the branch
            // already has the name.
            return false;
        }
        #endregion

        #region IsUniqueProductCode
        /// <summary>
        /// IsUniqueProductCode
        /// </summary>
        /// <param name="ProductCode"></param>
        /// <param name="ProductId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public bool IsUniqueProductCode(string ProductCode, int ProductId, int BranchId)
        {
            // Same rule as IsUniqueProductName applied to ProductCode: id 0 checks the whole
            // branch, any other id skips that product's own row.
            int cnt = 0;
            if (ProductId == 0)
            {
                // With 'ab-1' stored, a new product with ' AB-1 ' counts 1 and is rejected;
                // products of other branches never count.
                cnt = _dbContext.tblProducts.Where(s => s.BranchId == BranchId && s.ProductCode.Trim().ToLower() == ProductCode.Trim().ToLower()).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            else
            {
                // A product compared with itself is excluded by id, so editing product 7 without
                // changing its code returns true.
                cnt = _dbContext.tblProducts.Where(s => s.BranchId == BranchId && s.ProductId != ProductId && s.ProductCode.Trim().ToLower() == ProductCode.Trim().ToLower()).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region ProductList_Download
        /// <summary>
        /// Lists the products of one branch whose name or code contains the text, with the
        /// supplier's name, sorted by name and then code.
        /// </summary>
        public ProductList GetProductList(string SearchText, int BranchId)
        {
            ProductList _ProductList = new ProductList();
            // The left join keeps products with no matching supplier, whose SupplierName is then
            // null. Contains becomes a LIKE test in SQL, so an empty SearchText keeps every
            // product of the branch with a non-null name or code.
            _ProductList.ProductLists = (from s in _dbContext.tblProducts
                                         join sp in _dbContext.tblSuppliers on s.SupplierId equals sp.SupplierId into sps
                                         from sp in sps.DefaultIfEmpty()
                                         where s.BranchId == BranchId && (s.ProductName.Contains(SearchText) || s.ProductCode.Contains(SearchText))
                                         select new Product
                                         {
                                             ProductId = s.ProductId,
                                             SupplierId = s.SupplierId,
                                             ContractNumber = s.ContractNumber,
                                             BranchId = s.BranchId,
                                             ProductName = s.ProductName,
                                             ProductCode = s.ProductCode,
                                             CategoryId = s.CategoryId,
                                             BrandId = s.BrandId,
                                             Description = s.Description,
                                             ProductPrice = s.ProductPrice,
                                             PurchasePrice = s.PurchasePrice,
                                             SalePrice = s.SalePrice,
                                             MinimumStock = s.MinimumStock,
                                             ReorderQuantity = s.ReorderQuantity,
                                             IsReorder = s.IsReorder,
                                             IsActive = s.IsActive,
                                             SupplierName = sp.SupplierName
                                         }).OrderBy(s => s.ProductName).ThenBy(s => s.ProductCode).ToList();
            return _ProductList;
        }
        /// <summary>
        /// ProductList_Download
        /// </summary>
        /// <param name="SearchText"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public DataTable ProductList_Download(string SearchText, int BranchId)
        {
            ProductList lst = new ProductList();
            // Same filter and sort as GetProductList but without the supplier join, so
            // SupplierName stays unset, and the four audit fields are added for the export.
            lst.ProductLists = _dbContext.tblProducts
                .Where(s => s.BranchId == BranchId && (s.ProductName.Contains(SearchText) || s.ProductCode.Contains(SearchText)))
                .Select(s => new Product
                {
                    SupplierId = s.SupplierId,
                    ContractNumber = s.ContractNumber,
                    ProductId = s.ProductId,
                    ProductName = s.ProductName,
                    ProductCode = s.ProductCode,
                    CategoryId = s.CategoryId,
                    BrandId = s.BrandId,
                    Description = s.Description,
                    ProductPrice = s.ProductPrice,
                    PurchasePrice = s.PurchasePrice,
                    SalePrice = s.SalePrice,
                    MinimumStock = s.MinimumStock,
                    ReorderQuantity = s.ReorderQuantity,
                    IsReorder = s.IsReorder,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    UpdateDateTime = s.UpdateDateTime,
                }).OrderBy(s => s.ProductName).ThenBy(s => s.ProductCode).ToList();

            // The JSON round trip gives a DataTable whose columns are named after Product's
            // serialized properties, one row per product in the sorted order.
            var dt = JsonConvert.SerializeObject(lst.ProductLists);
            return JsonConvert.DeserializeObject<DataTable>(dt);
        }
        #endregion

        #region FillProduct
        /// <summary>
        /// FillProduct
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public IEnumerable<Product> FillProduct(int BranchId)
        {
            // Returns the query itself, not a list: it runs each time the caller enumerates it, so
            // it needs the context alive then and fails after Dispose.
            return _dbContext.tblProducts
                .Where(s => s.BranchId == BranchId)
                .Select(s => new Product
                {
                    ProductId = s.ProductId,
                    ProductName = s.ProductName,
                });
        }
        #endregion

        #region DeleteProduct
        /// <summary>
        /// DeleteProduct
        /// </summary>
        /// <param name="ProductId"></param>
        /// <returns></returns>
        public bool DeleteProduct(int ProductId)
        {
            try
            {
                // For an unknown id Find returns null and Remove throws, so the method returns
                // false; an error from SaveChanges also returns false.
                tblProduct _tblProduct = _dbContext.tblProducts.Find(ProductId);
                _dbContext.tblProducts.Remove(_tblProduct);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Only a call with disposing true releases the context; the flag keeps repeated calls from
        /// disposing it twice.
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
        #endregion
    }
}
