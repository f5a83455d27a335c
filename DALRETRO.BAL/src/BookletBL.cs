/*
 * Exposes booklet maintenance through BookletBL, which creates its own BookletDL and forwards
 * every call to it through IBooklet, returning each result unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;

namespace DALRETRO.BAL
{
    public class BookletBL
    {
        private IBooklet _Booklet;

        public BookletBL()
        {
            this._Booklet = new BookletDL();
        }

        public bool AddBooklet(Booklet _Booklets)
        {
            return _Booklet.AddBooklet(_Booklets);
        }

        public bool UpdateBooklet(Booklet _Booklets)
        {
            return _Booklet.UpdateBooklet(_Booklets);
        }

        public Booklet GetBooklet(int BookletId)
        {
            return _Booklet.GetBooklet(BookletId);
        }

        public BookletList GetBookletList(string SearchText, int BranchId)
        {
            return _Booklet.GetBookletList(SearchText, BranchId);
        }

        /// <summary>
        /// Takes the booklet number, the id of the booklet being checked and the branch id, and
        /// returns the data layer's bool as is.
        /// </summary>
        public bool IsUniqueBookletNo(string BookletNo, int BookletId, int BranchId)
        {
            return _Booklet.IsUniqueBookletNo(BookletNo, BookletId, BranchId);
        }

        /// <summary>
        /// Unlike IsUniqueBookletNo, this check receives no branch id, only the start number and
        /// the booklet id.
        /// </summary>
        public bool IsUniqueBookletStartNo(int BookletStartNo, int BookletId)
        {
            return _Booklet.IsUniqueBookletStartNo(BookletStartNo, BookletId);
        }

        public bool DeleteBooklet(int BookletId)
        {
            return _Booklet.DeleteBooklet(BookletId);
        }

        public System.Data.DataTable BookletList_Download(string SearchText, int BranchId)
        {
            return _Booklet.BookletList_Download(SearchText, BranchId);
        }
    }
}
