/*
 * Declares booklet data access: add, update, delete, fetch one, search, export a DataTable, and
 * check that a booklet number or start number is unique.
 */
using System;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface IBooklet : IDisposable
    {
        bool AddBooklet(Booklet _Booklet);
        bool UpdateBooklet(Booklet _Booklet);
        Booklet GetBooklet(int BookletId);
        BookletList GetBookletList(string SearchText, int BranchId);
        bool IsUniqueBookletNo(string BookletNo, int BookletId, int BranchId);
        /// <summary>
        /// The start-number check takes no branch id, so it is not scoped by branch the way the
        /// booklet-number check is.
        /// </summary>
        bool IsUniqueBookletStartNo(int BookletStartNo, int BookletId);
        bool DeleteBooklet(int BookletId);
        DataTable BookletList_Download(string SearchText, int BranchId);
    }
}
