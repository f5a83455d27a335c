/*
 * Declares a disposable contract for branch-scoped suppliers. It covers bool-returning writes,
 * text search, separate code and name uniqueness checks, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface ISupplier : IDisposable
    {
        #region Supplier
        bool AddSupplier(Supplier _supplier);
        bool UpdateSupplier(Supplier _supplier);
        Supplier GetSupplier(int SupplierId);
        SupplierList GetSupplierList(string SearchText, int BranchId);
        /// <summary>
        /// Code and name are checked by separate calls with the same layout; the supplier and
        /// branch ints can be swapped without a compile error.
        /// </summary>
        bool IsUniqueSupplierCode(string SupplierCode, int SupplierId, int BranchId);
        bool IsUniqueSupplier(string SupplierName, int SupplierId, int BranchId);
        bool DeleteSupplier(int SupplierId);
        DataTable SupplierList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Takes only a branch id and yields plain Supplier items.
        /// </summary>
        IEnumerable<Supplier> GetSupplierLists(int BranchId);
        #endregion
    }
}
