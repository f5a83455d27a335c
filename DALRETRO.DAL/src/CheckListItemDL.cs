/*
 * Reads and writes checklist item rows, converting between the tblCheckListItem table entity and
 * the CheckListItem model in both directions. Each instance creates one DALRETROEntities context
 * and every method shares it until Dispose releases it, so entities loaded by Find or added by Add
 * stay tracked across calls on the same instance. The write methods report success as a bool and
 * swallow every exception. The read methods let query exceptions propagate, except the download,
 * which returns null. Lists and uniqueness checks are scoped to one branch through BranchId.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Transactions;

namespace DALRETRO.DAL
{
    public class CheckListItemDL : ICheckListItem, IDisposable
    {
        #region Property 
        /// <summary>
        /// Context owned by this instance; it is created in the constructor and released only
        /// through Dispose, so the instance must not be used after disposal.
        /// </summary>
        DALRETROEntities _dbContext;
        private bool disposed = false;

        public CheckListItemDL()
        {
            _dbContext = new DALRETROEntities();
        }

        #endregion

        #region Method

        #region CheckListItemAddUpdateDelete

        /// <summary>
        /// Inserts a new row built from the model and saves it at once; CheckItemId is not copied,
        /// so the key is not taken from the model. Returns false when anything throws, such as a
        /// failed time zone lookup or a database error, and the caller gets no detail about which.
        /// </summary>
        public bool AddCheckListItem(CheckListItem _CheckListItem)
        {
            try
            {
                // The insert time is the host's current local time converted to the zone id
                // Central European Standard Time; if that id is not found on the host,
                // ConvertTimeBySystemTimeZoneId throws and the method returns false without
                // saving.
                tblCheckListItem _tblCheckListItem = new tblCheckListItem()
                {
                    CheckListItemName = _CheckListItem.CheckListItemName,
                    ProductCode = _CheckListItem.ProductCode,
                    CategoryId = _CheckListItem.CategoryId,
                    SupplierId = _CheckListItem.SupplierId,
                    ContractNumber = _CheckListItem.ContractNumber,
                    BrandId = _CheckListItem.BrandId,
                    Description = _CheckListItem.Description,
                    ProductPrice = _CheckListItem.ProductPrice,
                    PurchasePrice = _CheckListItem.PurchasePrice,
                    SalePrice = _CheckListItem.SalePrice,
                    MinimumStock = _CheckListItem.MinimumStock,
                    ReorderQuantity = _CheckListItem.ReorderQuantity,
                    IsReorder = _CheckListItem.IsReorder,
                    IsActive = _CheckListItem.IsActive,
                    UserId = _CheckListItem.UserId,
                    BranchId = _CheckListItem.BranchId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")

                };
                _dbContext.tblCheckListItems.Add(_tblCheckListItem);
                // Database errors surface here; after a caught failure the new entity is still
                // tracked as added by this instance's context.
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Overwrites every editable column of the row whose key is CheckItemId. It records
        /// UpdateUserId rather than UserId, so the creator stays as inserted, and it leaves
        /// InsertedDateTime untouched.
        /// </summary>
        public bool UpdateCheckListItem(CheckListItem _CheckListItem)
        {
            try
            {
                // Find looks at the context's tracked entities before querying the database; for
                // an unknown id it returns null, the next assignment throws and the method returns
                // false.
                tblCheckListItem _tblCheckListItem = _dbContext.tblCheckListItems.Find(_CheckListItem.CheckItemId);
                _tblCheckListItem.CheckListItemName = _CheckListItem.CheckListItemName;
                _tblCheckListItem.ProductCode = _CheckListItem.ProductCode;
                _tblCheckListItem.CategoryId = _CheckListItem.CategoryId;
                _tblCheckListItem.SupplierId = _CheckListItem.SupplierId;
                _tblCheckListItem.ContractNumber = _CheckListItem.ContractNumber;
                _tblCheckListItem.BrandId = _CheckListItem.BrandId;
                _tblCheckListItem.Description = _CheckListItem.Description;
                _tblCheckListItem.ProductPrice = _CheckListItem.ProductPrice;
                _tblCheckListItem.PurchasePrice = _CheckListItem.PurchasePrice;
                _tblCheckListItem.SalePrice = _CheckListItem.SalePrice;
                _tblCheckListItem.MinimumStock = _CheckListItem.MinimumStock;
                _tblCheckListItem.ReorderQuantity = _CheckListItem.ReorderQuantity;
                _tblCheckListItem.IsReorder = _CheckListItem.IsReorder;
                _tblCheckListItem.IsActive = _CheckListItem.IsActive;
                _tblCheckListItem.UpdateUserId = _CheckListItem.UpdateUserId;
                _tblCheckListItem.BranchId = _CheckListItem.BranchId;
                // Same Central European conversion as on insert, stored in UpdateDateTime.
                _tblCheckListItem.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        #endregion

        #region CheckListItemGet

        /// <summary>
        /// Returns the projected model for one id, or null when no row matches; UpdateUserId and
        /// the timestamps are not filled by this projection.
        /// </summary>
        public CheckListItem GetCheckListItem(int CheckListItemId)
        {
            return _dbContext.tblCheckListItems.Where(s => s.CheckItemId == CheckListItemId).Select(s => new CheckListItem()
            {
                CheckItemId = s.CheckItemId,
                CheckListItemName = s.CheckListItemName,
                ProductCode = s.ProductCode,
                CategoryId = s.CategoryId,
                SupplierId = s.SupplierId,
                ContractNumber = s.ContractNumber,
                BrandId = s.BrandId,
                Description = s.Description,
                ProductPrice = s.ProductPrice,
                PurchasePrice = s.PurchasePrice,
                SalePrice = s.SalePrice,
                MinimumStock = s.MinimumStock,
                ReorderQuantity = s.ReorderQuantity,
                IsReorder = s.IsReorder,
                IsActive = s.IsActive,
                UserId = s.UserId,
                BranchId = s.BranchId
            }).FirstOrDefault();
        }


        #endregion

        #region IsUnique

        /// <summary>
        /// Returns true when no other row in the same branch has this name, comparing after
        /// trimming and lowercasing both sides. An id of 0 stands for a new item, so every row of
        /// the branch counts; any other id excludes that item's own row, so saving an item under
        /// its unchanged name passes. Example: with tape stored as id 7 in branch 3, checking "
        /// Tape " with id 0 counts 1 and returns false, while checking it with id 7 counts 0 and
        /// returns true.
        /// </summary>
        public bool IsUniqueCheckListItem(string CheckListItemName, int CheckListItemId, int BranchId)
        {
            int isNameExist = 0;
            if (CheckListItemId == 0)
            {
                isNameExist = _dbContext.tblCheckListItems.Where(s => s.BranchId == BranchId && s.CheckListItemName.Trim().ToLower() == CheckListItemName.Trim().ToLower()).Count();

                if (isNameExist == 0)
                {
                    return true;
                }
            }
            else
            {
                isNameExist = _dbContext.tblCheckListItems.Where(s => s.BranchId == BranchId && s.CheckItemId != CheckListItemId && s.CheckListItemName.Trim().ToLower() == CheckListItemName.Trim().ToLower()).Count();

                if (isNameExist == 0)
                {
                    return true;
                }
            }
            // Reached only when a matching row was counted in either case.
            return false;
        }

        #endregion

        #region CheckListItemGetDownload

        /// <summary>
        /// Lists the items of one branch whose name or product code contains the text, with the
        /// supplier's name, sorted by item name.
        /// </summary>
        public CheckListItemList GetCheckListItemList(string SearchText, int BranchId)
        {
            CheckListItemList _CheckListItemList = new CheckListItemList();
            // The left join through DefaultIfEmpty keeps items whose SupplierId matches no
            // supplier, and for those SupplierName comes back null. Contains becomes a LIKE test
            // in the SQL, so an empty SearchText matches every item with a non-null name or
            // product code.
            _CheckListItemList.CheckListItemLists = (from s in _dbContext.tblCheckListItems
                                                     join sp in _dbContext.tblSuppliers on s.SupplierId equals sp.SupplierId into sps
                                                     from sp in sps.DefaultIfEmpty()
                                                     where s.BranchId == BranchId && (s.CheckListItemName.Contains(SearchText) || s.ProductCode.Contains(SearchText))
                                                     select new CheckListItem
                                                     {
                                                         CheckItemId = s.CheckItemId,
                                                         CheckListItemName = s.CheckListItemName,
                                                         ProductCode = s.ProductCode,
                                                         CategoryId = s.CategoryId,
                                                         SupplierId = s.SupplierId,
                                                         ContractNumber = s.ContractNumber,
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
                                                         SupplierName = sp.SupplierName
                                                     }).OrderBy(s => s.CheckListItemName).ToList();
            return _CheckListItemList;
        }
        public DataTable CheckListItemList_Download(string SearchText, int BranchId)
        {
            try
            {
                CheckListItemList _CheckListItemList = new CheckListItemList();

                // Filters on name only, not on product code, and projects just the id, name,
                // status and audit columns; the other CheckListItem properties keep their default
                // values and still become columns of the table.
                _CheckListItemList.CheckListItemLists = _dbContext.tblCheckListItems.Where(s => s.BranchId == BranchId && s.CheckListItemName.Contains(SearchText)).Select(s => new CheckListItem()
                {
                    CheckItemId = s.CheckItemId,
                    CheckListItemName = s.CheckListItemName,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    UpdateDateTime = s.UpdateDateTime
                }).OrderBy(s => s.CheckListItemName).ToList();

                // The list is written to JSON and read back as a DataTable, so the columns follow
                // the CheckListItem property names and Json.NET infers the column types from the
                // values; an empty list yields a table without rows.
                var Json = JsonConvert.SerializeObject(_CheckListItemList.CheckListItemLists);

                DataTable table = JsonConvert.DeserializeObject<DataTable>(Json);

                return table;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Any failure, in the query or in the conversion, is printed to the console and
                // reported as a null table, so callers must check for null.
                return null;
            }

        }

        #endregion

        #region CheckListItemGetList

        /// <summary>
        /// Active items of the branch with only id and name filled, sorted by name; ToList runs the
        /// query here, so the result stays usable after the instance is disposed.
        /// </summary>
        public System.Collections.Generic.IEnumerable<CheckListItem> GetCheckListItemList(int BranchId)
        {
            return _dbContext.tblCheckListItems.Where(s => s.BranchId == BranchId && s.IsActive).Select(s => new CheckListItem()
            {
                CheckItemId = s.CheckItemId,
                CheckListItemName = s.CheckListItemName
            }).OrderBy(s => s.CheckListItemName).ToList();
        }

        #endregion

        #region CheckListItemDelete
        /// <summary>
        /// Deletes the row with this id and saves at once; an unknown id makes Find return null,
        /// Remove then throws and the method returns false, as it does for any error the database
        /// raises.
        /// </summary>
        public bool DeleteCheckListItem(int CheckListItemId)
        {
            try
            {
                tblCheckListItem _tblCheckListItem = _dbContext.tblCheckListItems.Find(CheckListItemId);
                _dbContext.tblCheckListItems.Remove(_tblCheckListItem);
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
        /// Disposes the context only when the first call comes with disposing true; the flag is set
        /// on every call, so a first call with false also keeps any later call from disposing the
        /// context.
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

        /// <summary>
        /// Releases the context; calls after the first do nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}
