/*
 * Keeps journey type rows for a branch in the database: it adds, edits, reads, lists, exports and
 * deletes them through one Entity Framework context that each instance creates in its constructor
 * and releases in Dispose. The write methods return false instead of throwing, so a caller learns
 * only that a save failed, not why. Reads copy table rows into JourneyType objects, and the list
 * and export queries filter by branch and a name substring and sort by name. The save methods do
 * not check for duplicate names; IsUniqueJourneyType does that as a separate query, so call it
 * first.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using System;
using System.Data;
using System.Linq;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;

namespace DALRETRO.DAL
{
    public class JourneyTypeDL : IJourneyType, IDisposable
    {
        private DALRETROEntities _dbContext;
        private bool disposed = false;
        public JourneyTypeDL()
        {
            _dbContext = new DALRETROEntities();
        }
        public bool AddJourneyType(JourneyType _JourneyType)
        {
            try
            {
                // Only the insert audit fields are set here, and UpdateUserId and
                // LastUpdateDateTime stay empty until an update. The timestamp converts the
                // server's local clock to the named zone, and if that zone id is missing on the
                // machine the conversion throws and the method returns false.
                var jourtype = new tblJourneyType
                {
                    JourneyTypeName = _JourneyType.JourneyTypeName,
                    IsActive = _JourneyType.IsActive,
                    UserId = _JourneyType.UserId,
                    BranchId = _JourneyType.BranchId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };

                _dbContext.tblJourneyTypes.Add(jourtype);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateJourneyType(JourneyType _JourneyType)
        {
            try
            {
                // Find returns a tracked row, so SaveChanges writes the assignments below. An
                // unknown id gives null, the next line throws, and the method returns false.
                // UserId and InsertedDateTime are not touched, so the insert audit stays as it
                // was.
                var jtype = _dbContext.tblJourneyTypes.Find(_JourneyType.JourneyTypeId);
                jtype.JourneyTypeName = _JourneyType.JourneyTypeName;
                jtype.IsActive = _JourneyType.IsActive;
                jtype.BranchId = _JourneyType.BranchId;
                jtype.UpdateUserId = _JourneyType.UpdateUserId;
                jtype.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");

                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public JourneyType GetJourneyType(int JourneyTypeId)
        {
            // Returns null when no row has this id, and fields outside the four copied here keep
            // their defaults.
            return _dbContext.tblJourneyTypes.Where(s => s.JourneyTypeId == JourneyTypeId).Select(s => new JourneyType
            {
                JourneyTypeId = s.JourneyTypeId,
                JourneyTypeName = s.JourneyTypeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).FirstOrDefault();
        }
        public JourneyTypeList GetJourneyTypeList(string SearchText, int BranchId)
        {
            var result = new JourneyTypeList();

            result.JourneyTypeLists = _dbContext.tblJourneyTypes.Where(s => s.BranchId == BranchId && s.JourneyTypeName.Contains(SearchText)).Select(s => new JourneyType
            {
                JourneyTypeId = s.JourneyTypeId,
                JourneyTypeName = s.JourneyTypeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).OrderBy(s => s.JourneyTypeName).ToList();

            return result;
        }
        public bool IsUniqueJourneyType(string JourneyType, int JourneyTypeId, int BranchId)
        {
            int Count = 0;

            // An id of 0 marks a record not yet saved, so any row in the branch with the same name
            // counts against it. Otherwise the record's own row is left out. Example: branch 2
            // holds "Local" with id 5. A call with " local ", 5 and 2 gives true because only id 5
            // matches, while "LOCAL", 0 and 2 gives false.
            if (JourneyTypeId == 0)
            {
                Count = _dbContext.tblJourneyTypes.Where(s => s.BranchId == BranchId && s.JourneyTypeName.Trim().ToLower() == JourneyType.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            else
            {
                Count = _dbContext.tblJourneyTypes.Where(s => s.BranchId == BranchId && s.JourneyTypeId != JourneyTypeId && s.JourneyTypeName.Trim().ToLower() == JourneyType.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            return false;
        }
        public DataTable JourneyTypeList_Download(string SearchText, int BranchId)
        {
            var result = new JourneyTypeList();

            result.JourneyTypeLists = _dbContext.tblJourneyTypes.Where(s => s.BranchId == BranchId && s.JourneyTypeName.Contains(SearchText)).Select(s => new JourneyType
            {
                JourneyTypeId = s.JourneyTypeId,
                JourneyTypeName = s.JourneyTypeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                LastUpdateDateTime = s.LastUpdateDateTime

            }).OrderBy(s => s.JourneyTypeName).ToList();
            // Serializing to JSON and reading it back as a DataTable gives one column per
            // JourneyType property and one row per item, in name order.
            string json = JsonConvert.SerializeObject(result.JourneyTypeLists);
            return JsonConvert.DeserializeObject<DataTable>(json);
        }
        public bool DeleteJourneyType(int JourneyTypeId)
        {
            try
            {
                // For an unknown id Find returns null, Remove then throws, and the method returns
                // false.
                var jourtype = _dbContext.tblJourneyTypes.Find(JourneyTypeId);
                _dbContext.tblJourneyTypes.Remove(jourtype);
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
            // The flag makes a second Dispose skip the context. A call with disposing false
            // releases nothing but still sets the flag.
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
