/*
 * Keeps the make records of each branch and exposes them as Make objects: adding, updating,
 * reading one, searching, exporting to a DataTable, filling an active-only lookup list and
 * deleting. Every instance opens its own Entity Framework context and holds it until Dispose. Adds
 * and updates return false on any exception instead of passing it up. Duplicate names are not
 * blocked on save; IsUniqueMake answers that question so a caller can check first.
 */
using System;
using System.Data;
using System.Linq;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DALRETRO.DAL
{
    public class MakeDL : IMake, IDisposable
    {
        private DALRETROEntities _dbContext;
        private bool disposed = false;
        public MakeDL()
        {
            _dbContext = new DALRETROEntities();
        }
        public bool AddMake(Make _Make)
        {
            try
            {
                // Only insert audit fields are filled, and the time is the server clock converted
                // to the named zone.
                var Make = new tblMake
                {
                    MakeName = _Make.MakeName,
                    IsActive = _Make.IsActive,
                    UserId = _Make.UserId,
                    BranchId = _Make.BranchId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };

                _dbContext.tblMakes.Add(Make);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateMake(Make _Make)
        {
            try
            {
                // The row comes back tracked, so SaveChanges persists these edits. A null result
                // for an unknown id makes the next line throw, which gives false.
                var Make = _dbContext.tblMakes.Find(_Make.MakeId);
                Make.MakeName = _Make.MakeName;
                Make.IsActive = _Make.IsActive;
                Make.UpdateUserId = _Make.UpdateUserId;
                Make.BranchId = _Make.BranchId;
                Make.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");

                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public Make GetMake(int MakeId)
        {
            // FirstOrDefault yields null when the id is unknown, and only id, name, active flag
            // and branch are filled.
            return _dbContext.tblMakes.Where(s => s.MakeId == MakeId).Select(s => new Make
            {
                MakeId = s.MakeId,
                MakeName = s.MakeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).FirstOrDefault();
        }
        public MakeList GetMakeList(string SearchText, int BranchId)
        {
            var result = new MakeList();

            // Filtered to one branch and a name substring, then sorted by name. An empty search
            // text lists every make of the branch.
            result.MakeLists = _dbContext.tblMakes.Where(s => s.BranchId == BranchId && s.MakeName.Contains(SearchText)).Select(s => new Make
            {
                MakeId = s.MakeId,
                MakeName = s.MakeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).OrderBy(s => s.MakeName).ToList();

            return result;
        }
        public bool IsUniqueMake(string MakeName, int MakeId, int BranchId)
        {
            int Count = 0;

            // Zero means the name belongs to a new make, so any trimmed, case-insensitive match in
            // the branch makes it taken. Otherwise the make's own id is excluded. Example: stored
            // "Volvo" with id 3 gives true for ("volvo ", 3, b) and false for ("volvo ", 0, b).
            if (MakeId == 0)
            {
                Count = _dbContext.tblMakes.Where(s => s.BranchId == BranchId && s.MakeName.Trim().ToLower() == MakeName.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            else
            {
                Count = _dbContext.tblMakes.Where(s => s.BranchId == BranchId && s.MakeId != MakeId && s.MakeName.Trim().ToLower() == MakeName.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            return false;
        }
        public DataTable MakeList_Download(string SearchText, int BranchId)
        {
            var result = new MakeList();

            result.MakeLists = _dbContext.tblMakes.Where(s => s.BranchId == BranchId && s.MakeName.Contains(SearchText)).Select(s => new Make
            {
                MakeId = s.MakeId,
                MakeName = s.MakeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                LastUpdateDateTime = s.LastUpdateDateTime

            }).OrderBy(s => s.MakeName).ToList();
            // The list becomes a DataTable by going to JSON and back, with columns named after the
            // Make properties.
            string json = JsonConvert.SerializeObject(result.MakeLists);
            return JsonConvert.DeserializeObject<DataTable>(json);
        }
        public IEnumerable<Make> FillMakeList(int BranchId)
        {
            // Lookup list for choosing a make: only active makes of the branch, with id and name
            // filled, sorted by name.
            return _dbContext.tblMakes.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new Make
            {
                MakeId = s.MakeId,
                MakeName = s.MakeName
            }).OrderBy(s => s.MakeName).ToList();
        }
        public bool DeleteMake(int MakeId)
        {
            try
            {
                // A missing id makes Find return null, and Remove then throws, giving false.
                var Make = _dbContext.tblMakes.Find(MakeId);
                _dbContext.tblMakes.Remove(Make);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            // The flag stops the context from being disposed twice.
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
