/*
 * Relays supplier operations to a SupplierDL through ISupplier, returning each result as given.
 * Supplier code and supplier name each have their own uniqueness method, so checking both takes
 * two calls. List and download filter by search text and branch, and GetSupplierLists by branch
 * alone. This layer adds no checks or error handling.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;
namespace DALRETRO.BAL
{
    public class SupplierBL
    {
        ISupplier _supplier;
        public SupplierBL()
        {
            // Each SupplierBL builds its own SupplierDL; no constructor accepts an ISupplier.
            _supplier = new SupplierDL();
        }

        public bool AddSupplier(Supplier _suppliers)
        {
            return _supplier.AddSupplier(_suppliers);
        }

        public bool UpdateSupplier(Supplier _suppliers)
        {
            return _supplier.UpdateSupplier(_suppliers);
        }

        public Supplier GetSupplier(int SupplierId)
        {
            return _supplier.GetSupplier(SupplierId);
        }

        public SupplierList GetSupplierList(string SearchText, int BranchId)
        {
            return _supplier.GetSupplierList(SearchText, BranchId);
        }

        /// <summary>
        /// Checks the code only. Arguments run code, supplier id, branch, and the ints can be
        /// swapped without a compile error.
        /// </summary>
        public bool IsUniqueSupplierCode(string SupplierCode, int SupplierId, int BranchId)
        {
            return _supplier.IsUniqueSupplierCode(SupplierCode, SupplierId, BranchId);

        }
        /// <summary>
        /// Name-only uniqueness with the same argument order as the code check.
        /// </summary>
        public bool IsUniqueSupplier(string SupplierName, int SupplierId, int BranchId)
        {
            return _supplier.IsUniqueSupplier(SupplierName, SupplierId, BranchId);

        }

        public DataTable SupplierList_Download(string SearchText, int BranchId)
        {
            return _supplier.SupplierList_Download(SearchText, BranchId);
        }

        public bool DeleteSupplier(int SupplierId)
        {
            return _supplier.DeleteSupplier(SupplierId);
        }
        /// <summary>
        /// Branch-only sequence; the name differs from GetSupplierList by one letter but takes no
        /// search text.
        /// </summary>
        public IEnumerable<Supplier> GetSupplierLists(int BranchId)
        {
            return _supplier.GetSupplierLists(BranchId);
        }

    }
}
