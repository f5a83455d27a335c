/*
 * Manages booklets, each of which is a numbered range of leaves kept as one booklet row plus one
 * detail row per leaf number. Adding writes the booklet and all its leaves in one transaction, and
 * deleting removes the leaves and then the booklet in another, so a failure in either leaves no
 * partial set behind. Update, read and list work on the booklet row alone. Two checks support
 * validation: one for the booklet number within a branch, and one for the start number against
 * existing leaves. Each instance creates its own context, and Dispose releases it.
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
    public class BookletDL : IBooklet, IDisposable
    {
        /// <summary>
        /// Every method of the instance shares this one context until Dispose releases it.
        /// </summary>
        private DALRETROEntities _dbContext;

        public BookletDL()
        {
            _dbContext = new DALRETROEntities();
        }

        private bool disposed = false;

        /// <summary>
        /// Returns true once the booklet and every leaf are saved and the scope completes; any
        /// exception rolls everything back and returns false.
        /// </summary>
        public bool AddBooklet(Booklet _Booklet)
        {
            try
            {
                using (var scope = new TransactionScope())
                {
                    tblBooklet _tblBooklet = new tblBooklet()
                    {
                        BookletNo = _Booklet.BookletNo,
                        BookletStartNo = _Booklet.BookletStartNo,
                        BookletEndNo = _Booklet.BookletEndNo,
                        Remark = _Booklet.Remark,
                        IsActive = _Booklet.IsActive,
                        BranchId = _Booklet.BranchId,
                        UserId = _Booklet.UserId,
                        InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")

                    };
                    _dbContext.tblBooklets.Add(_tblBooklet);
                    _dbContext.SaveChanges();

                    // The key is read after the save because the database fills in BookletId on
                    // insert, and every leaf row needs it.
                    int _BookletId = _tblBooklet.BookletId;

                    // The numbers run from start to end inclusive, so start 101 and end 105 give
                    // five leaves, 101 to 105, each unused and with the booklet's IsActive. An end
                    // below the start gives a booklet with no leaves.
                    for (int i = (int)_Booklet.BookletStartNo; i <= _Booklet.BookletEndNo; i++)
                    {
                        tblBookletDetail _tblBooketDetail = new tblBookletDetail() { 
                            BookletId = _BookletId,
                            BookletLeafNo=i,
                            IsUsed=false,
                            IsActive= _Booklet.IsActive,
                            UserId = _Booklet.UserId,
                            InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                        };
                        _dbContext.tblBookletDetails.Add(_tblBooketDetail);
                        // Each leaf is saved on its own inside the scope; if any leaf fails, the
                        // booklet and the earlier leaves are rolled back and the method returns
                        // false.
                        _dbContext.SaveChanges();

                    }
                    scope.Complete();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Changes only the booklet row; its leaf rows keep their numbers and flags even when the
        /// start or end number is edited. An unknown id makes the first assignment throw, and the
        /// method returns false.
        /// </summary>
        public bool UpdateBooklet(Booklet _Booklet)
        {
            try
            {
                var _tblBooklet = _dbContext.tblBooklets.Find(_Booklet.BookletId);
                _tblBooklet.BookletNo = _Booklet.BookletNo;
                _tblBooklet.BookletStartNo = _Booklet.BookletStartNo;
                _tblBooklet.BookletEndNo = _Booklet.BookletEndNo;
                _tblBooklet.Remark = _Booklet.Remark;
                _tblBooklet.IsActive = _Booklet.IsActive;
                _tblBooklet.BranchId = _Booklet.BranchId;
                _tblBooklet.UpdateUserId = _Booklet.UpdateUserId;
                _tblBooklet.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Returns null when no booklet has this id.
        /// </summary>
        public Booklet GetBooklet(int BookletId)
        {
            return (from s in _dbContext.tblBooklets
                    where s.BookletId == BookletId
                    select new Booklet
                    {
                        BookletId = s.BookletId,
                        BookletNo = s.BookletNo,
                        BookletStartNo = s.BookletStartNo,
                        BookletEndNo = s.BookletEndNo,
                        Remark = s.Remark,
                        IsActive = s.IsActive,
                        BranchId = s.BranchId
                    }).FirstOrDefault();
        }

        /// <summary>
        /// Keeps the branch's booklets whose number contains the search text, sorted by booklet
        /// number and then by start number.
        /// </summary>
        public BookletList GetBookletList(string SearchText, int BranchId)
        {
            BookletList _AuditoriumList = new BookletList();
            _AuditoriumList.BookletLists = (from s in _dbContext.tblBooklets
                                            where s.BranchId == BranchId && s.BookletNo.Contains(SearchText)
                                            select new Booklet
                                            {
                                                BookletId = s.BookletId,
                                                BookletNo = s.BookletNo,
                                                BookletStartNo = s.BookletStartNo,
                                                BookletEndNo = s.BookletEndNo,
                                                Remark = s.Remark,
                                                IsActive = s.IsActive,
                                                BranchId = s.BranchId
                                            }).OrderBy(s => s.BookletNo).ThenBy(s => s.BookletStartNo).ToList();

            return _AuditoriumList;
        }

        /// <summary>
        /// A BookletId of 0 marks a new booklet, so every booklet in the branch is compared;
        /// otherwise the booklet itself is left out, so saving it unchanged still passes. Both
        /// sides are trimmed and lower-cased, so " B12 " and "b12" count as the same number.
        /// </summary>
        public bool IsUniqueBookletNo(string BookletNo, int BookletId,int BranchId)
        {
            int Count = 0;
            if (BookletId == 0)
            {
                Count = _dbContext.tblBooklets.Where(s =>  s.BranchId == BranchId && s.BookletNo.Trim().ToLower() == BookletNo.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            else
            {
                Count = _dbContext.tblBooklets.Where(s =>  s.BranchId == BranchId && s.BookletId != BookletId && s.BookletNo.Trim().ToLower() == BookletNo.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks at leaves in every branch and compares only the start number with each stored leaf
        /// number. With leaves 101 to 150 stored, a start of 120 fails and a start of 151 passes,
        /// whatever the end number is.
        /// </summary>
        public bool IsUniqueBookletStartNo(int BookletStartNo, int BookletId)
        {
            int Count = 0;
            if (BookletId == 0)
            {
                Count = _dbContext.tblBookletDetails.Where(s => s.BookletLeafNo == BookletStartNo ).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            else
            {
                Count = _dbContext.tblBookletDetails.Where(s => s.BookletId != BookletId && s.BookletLeafNo == BookletStartNo ).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the same filtered and sorted list as GetBookletList with the audit fields added,
        /// and turns it into a DataTable by way of JSON; any failure prints the message and returns
        /// null.
        /// </summary>
        public DataTable BookletList_Download(string SearchText, int BranchId)
        {
            try
            {
                BookletList _AuditoriumList = new BookletList();
                _AuditoriumList.BookletLists = (from s in _dbContext.tblBooklets
                                                where s.BranchId == BranchId && s.BookletNo.Contains(SearchText)
                                                select new Booklet
                                                {
                                                    BookletId = s.BookletId,
                                                    BookletNo = s.BookletNo,
                                                    BookletStartNo = s.BookletStartNo,
                                                    BookletEndNo = s.BookletEndNo,
                                                    Remark = s.Remark,
                                                    IsActive = s.IsActive,
                                                    BranchId = s.BranchId,
                                                    UserId = s.UserId,
                                                    InsertedDateTime = s.InsertedDateTime,
                                                    UpdateUserId = s.UpdateUserId,
                                                    LastUpdateDateTime = s.LastUpdateDateTime
                                                }).OrderBy(s => s.BookletNo).ThenBy(s => s.BookletStartNo).ToList();
                var JSONString = JsonConvert.SerializeObject(_AuditoriumList.BookletLists);
                return JsonConvert.DeserializeObject<System.Data.DataTable>(JSONString);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Leaves are removed before the booklet so that their rows no longer refer to it. The
        /// deletes run in one transaction, so a failure after the leaves are gone restores them
        /// and returns false.
        /// </summary>
        public bool DeleteBooklet(int BookletId)
        {
            try
            {
                using (var scope = new TransactionScope())
                {
                    // The leaves are loaded first, and each removal is saved on its own inside the
                    // scope.
                    var objBookletDetail = _dbContext.tblBookletDetails.Where(s => s.BookletId == BookletId).ToList();
                    foreach (tblBookletDetail item in objBookletDetail)
                    {
                        _dbContext.tblBookletDetails.Remove(item);
                        _dbContext.SaveChanges();
                    }

                    // An unknown booklet id makes Remove throw, which rolls back the leaf
                    // deletions and returns false.
                    var _tblBooklet = _dbContext.tblBooklets.Find(BookletId);
                    //  Delete from database
                    _dbContext.tblBooklets.Remove(_tblBooklet);
                    _dbContext.SaveChanges();
                    scope.Complete();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// The context is disposed only when disposing is true, and the flag stops a second call
        /// from disposing it again.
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

    }
}
