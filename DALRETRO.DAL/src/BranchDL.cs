/*
 * Stores, edits, deletes, looks up, checks and exports branch rows through one DALRETROEntities
 * context, which the constructor opens and Dispose releases. Add and update copy a Branch onto a
 * tblBranch entity, stamp the current time converted to Central European Standard Time, and call
 * SaveChanges, turning any exception into false. Reads project tblBranch rows back into Branch
 * objects. The list and the download filter on branch-name text and sort by name, and the download
 * then turns its list into a DataTable through a JSON round trip. An instance should be disposed
 * when done so the context is released.
 */
#region Using Namespaces
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using System.Transactions;
using System.Web;
#endregion

namespace DALRETRO.DAL
{
    public class BranchDL : IBranch, IDisposable
    {

        /// <summary>
        /// Shared by every method for the life of the instance, so entities loaded by Find stay
        /// tracked here, and an insert or edit whose SaveChanges threw stays pending in this
        /// context.
        /// </summary>
        DALRETROEntities _dbContext;
        /// <summary>
        /// Becomes true after the first Dispose, so a repeated call does not dispose the context
        /// again.
        /// </summary>
        private bool disposed = false;

        public BranchDL()
        {
            _dbContext = new DALRETROEntities();
        }

        /// <summary>
        /// Returns true only after SaveChanges succeeds and false on any exception, so the caller
        /// learns nothing about why an insert failed.
        /// </summary>
        public bool AddBranch(Branch _Branch)
        {
            try
            {
                // InsertedDateTime is the server's local clock converted to Central European
                // Standard Time: a server on UTC at 10:00 in January stores 11:00, and at 10:00 in
                // July, under summer time, stores 12:00.
                tblBranch _tblBranch = new tblBranch
                {
                    BranchId = _Branch.BranchId,
                    BranchName = _Branch.BranchName,
                    Address = _Branch.Address,
                    CountryId = _Branch.CountryId,
                    StateId = _Branch.StateId,
                    CityId = _Branch.CityId,
                    Zipcode = _Branch.Zipcode,
                    IsActive = _Branch.IsActive,
                    UserId = _Branch.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };
                // Add only queues the insert in the context; the row reaches the database at
                // SaveChanges.
                _dbContext.tblBranches.Add(_tblBranch);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Overwrites the editable fields and the update stamp on the tracked row, leaving UserId
        /// and InsertedDateTime as first stored.
        /// </summary>
        public bool UpdateBranch(Branch _Branch)
        {
            try
            {
                // Find checks entities already tracked by this context before querying; if no row
                // has the id it returns null, the next assignment throws, and the catch returns
                // false.
                var b = _dbContext.tblBranches.Find(_Branch.BranchId);
                // The key is written back with the same value it was found by, so it never changes
                // here.
                b.BranchId = _Branch.BranchId;
                b.BranchName = _Branch.BranchName;
                b.Address = _Branch.Address;
                b.CountryId = _Branch.CountryId;
                b.StateId = _Branch.StateId;
                b.CityId = _Branch.CityId;
                b.Zipcode = _Branch.Zipcode;
                b.IsActive = _Branch.IsActive;
                b.UpdateUserId = _Branch.UpdateUserId;
                b.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// FirstOrDefault gives null when no branch has the id; the projection leaves out the user
        /// and timestamp fields.
        /// </summary>
        public Branch GetBranch(int BranchId)
        {
            return (from s in _dbContext.tblBranches
                    where s.BranchId == BranchId
                    select new Branch
                    {
                        BranchId = s.BranchId,
                        BranchName = s.BranchName,
                        Address = s.Address,
                        CountryId = s.CountryId,
                        StateId = s.StateId,
                        CityId = s.CityId,
                        Zipcode = s.Zipcode,
                        IsActive = s.IsActive
                    }).FirstOrDefault();
        }

        /// <summary>
        /// Names are trimmed and lower-cased on both sides, so " North " clashes with a stored
        /// "north". A BranchId of 0 means a new branch and checks all rows; any other id skips that
        /// branch's own row, so resaving it under its unchanged name still counts as unique.
        /// </summary>
        public bool IsUniqueBranch(string BranchName, int BranchId)
        {
            int _Count = 0;
            if (BranchId == 0)
            {
                _Count = (from d in _dbContext.tblBranches
                          where d.BranchName.Trim().ToLower() == BranchName.Trim().ToLower()
                          select d).Count();
                if (_Count == 0)
                    return true;
            }
            else
            {
                _Count = (from d in _dbContext.tblBranches
                          where d.BranchId != BranchId && d.BranchName.Trim().ToLower() == BranchName.Trim().ToLower()
                          select d).Count();
                if (_Count == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A missing id makes Find return null and Remove throw; that and any failure in
        /// SaveChanges return false.
        /// </summary>
        public bool DeleteBranch(int BranchId)
        {
            try
            {
                var b = _dbContext.tblBranches.Find(BranchId);
                _dbContext.tblBranches.Remove(b);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Lists every branch whose name contains the text, with its country, state and city
        /// names, sorted by name. Branches are not scoped to a branch, like the download.
        /// </summary>
        public BranchList GetBranchList(string SearchText)
        {
            BranchList _BranchList = new BranchList();
            // Each join into a group followed by DefaultIfEmpty is a left outer join, so a branch
            // with no matching country, state or city row still appears, with null for that name.
            _BranchList.BranchLists = (from s in _dbContext.tblBranches
                                       join co in _dbContext.tblCountries on s.CountryId equals co.CountryId into cos
                                       from co in cos.DefaultIfEmpty()
                                       join st in _dbContext.tblStates on s.StateId equals st.StateId into sts
                                       from st in sts.DefaultIfEmpty()
                                       join ci in _dbContext.tblCities on s.CityId equals ci.CityId into cis
                                       from ci in cis.DefaultIfEmpty()
                                       where s.BranchName.Contains(SearchText)
                                       select new Branch
                                       {
                                           BranchId = s.BranchId,
                                           BranchName = s.BranchName,
                                           Address = s.Address,
                                           CountryId = s.CountryId,
                                           StateId = s.StateId,
                                           CityId = s.CityId,
                                           Zipcode = s.Zipcode,
                                           IsActive = s.IsActive,
                                           CountryName = co.CountryName,
                                           StateName = st.StateName,
                                           CityName = ci.CityName
                                       }).OrderBy(s => s.BranchName).ToList();
            return _BranchList;
        }
        /// <summary>
        /// Returns the branch fields plus the user and timestamp audit fields as a DataTable, or
        /// null after writing the exception message to the console.
        /// </summary>
        public DataTable BranchList_Download(string SearchText, int BranchId)
        {
            try
            {
                BranchList _BranchList = new BranchList();
                // ToList runs the query and loads the rows, already sorted by BranchName, before
                // the JSON step below works on them.
                _BranchList.BranchLists = (from s in _dbContext.tblBranches
                                           where s.BranchName.Contains(SearchText)
                                           select new Branch
                                           {
                                               BranchId = s.BranchId,
                                               BranchName = s.BranchName,
                                               Address = s.Address,
                                               CountryId = s.CountryId,
                                               StateId = s.StateId,
                                               CityId = s.CityId,
                                               Zipcode = s.Zipcode,
                                               IsActive = s.IsActive,
                                               UserId = s.UserId,
                                               InsertedDateTime = s.InsertedDateTime,
                                               UpdateUserId = s.UpdateUserId,
                                               LastUpdateDateTime = s.LastUpdateDateTime
                                           }
                                  ).OrderBy(s => s.BranchName).ToList();

                // The loaded list becomes a JSON array with one object per branch, which is the
                // shape Json.NET reads back as table rows.
                string serializer = JsonConvert.SerializeObject(_BranchList.BranchLists);
                // Json.NET makes one column per serialized property and takes each column's type
                // from the first row, so an empty result gives a table with no columns.
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(serializer);
                return dt;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }

        }
        /// <summary>
        /// Releases the context only when disposing is true and this is the first call; otherwise
        /// the context is left alone.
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
            // Tells the runtime that no finalizer needs to run for this object, since the cleanup
            // has already been done.
            GC.SuppressFinalize(this);
        }
    }
}
