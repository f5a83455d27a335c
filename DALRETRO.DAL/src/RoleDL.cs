/*
 * Adds, edits, lists and deletes roles per branch through one Entity Framework context that each
 * instance creates in its constructor and releases in Dispose. Add, update and delete save at once
 * and turn any exception into false. The list methods read one branch's roles, while GetRoleLists
 * returns active roles and also includes those stored with BranchId 0. IsUniqueRole checks a
 * trimmed, case-insensitive name within one branch before a role is saved.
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
    /// Every method works on the one _dbContext field, so an instance is unusable after Dispose.
    /// </summary>
    public class RoleDL : IRole, IDisposable
    {
        #region For Dispose
        /// <summary>
        /// Created in the constructor and released only by Dispose(true).
        /// </summary>
        private DALRETROEntities _dbContext;
        private bool disposed = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public RoleDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #endregion

        #region AddRole
        /// <summary>
        /// AddRole
        /// </summary>
        /// <param name="_Role"></param>
        /// <returns></returns>
        public bool AddRole(Role _Role)
        {
            try
            {
                tblRole _tblRole = new tblRole();
                _tblRole.RoleId = _Role.RoleId;
                _tblRole.RoleName = _Role.RoleName;
                _tblRole.IsActive = _Role.IsActive;
                _tblRole.BranchId = _Role.BranchId;
                _tblRole.UserId = _Role.UserId;
                // If the system does not know this zone id the conversion throws and the method
                // returns false. Inserts stamp UserId and InsertedDateTime; UpdateRole writes the
                // update pair instead.
                _tblRole.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.tblRoles.Add(_tblRole);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region UpdateRole
        /// <summary>
        /// UpdateRole
        /// </summary>
        /// <param name="_Role"></param>
        /// <returns></returns>
        public bool UpdateRole(Role _Role)
        {
            try
            {
                // Find returns null for an unknown RoleId, the next assignment throws, and the
                // method returns false with nothing saved.
                tblRole _tblRole = _dbContext.tblRoles.Find(_Role.RoleId);
                _tblRole.RoleId = _Role.RoleId;
                _tblRole.RoleName = _Role.RoleName;
                _tblRole.IsActive = _Role.IsActive;
                _tblRole.BranchId = _Role.BranchId;
                _tblRole.UpdateUserId = _Role.UpdateUserId;
                _tblRole.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region GetRole
        /// <summary>
        /// GetRole
        /// </summary>
        /// <param name="RoleId"></param>
        /// <returns></returns>
        public Role GetRole(int RoleId)
        {
            // Reads only four columns; an unknown id gives null and the audit fields stay unset.
            return _dbContext.tblRoles
                .Where(s => s.RoleId == RoleId)
                .Select(s => new Role
                {
                    RoleId = s.RoleId,
                    RoleName = s.RoleName,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                }).FirstOrDefault();

        }
        #endregion

        #region GetRoleList
        /// <summary>
        /// GetRoleList
        /// </summary>
        /// <param name="SearchText"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public RoleList GetRoleList(string SearchText, int BranchId)
        {
            RoleList lst = new RoleList();
            // Covers only the given branch, so roles stored with BranchId 0 are left out, and
            // inactive roles are listed too, unlike GetRoleLists.
            lst.RoleLists = _dbContext.tblRoles
                .Where(s => s.BranchId == BranchId && s.RoleName.Contains(SearchText))
                .Select(s => new Role
                {
                    RoleId = s.RoleId,
                    RoleName = s.RoleName,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                }).OrderBy(s => s.RoleName).ToList();

            return lst;
        }
        #endregion

        #region IsUniqueRole
        /// <summary>
        /// IsUniqueRole
        /// </summary>
        /// <param name="RoleName"></param>
        /// <param name="RoleId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public bool IsUniqueRole(string RoleName, int RoleId, int BranchId)
        {
            int cnt = 0;
            // RoleId 0 means a role not yet saved, so the whole branch is checked; any other id
            // skips that role's own row, so saving it unchanged still passes.
            if (RoleId == 0)
            {
                // Names are compared trimmed and lower-cased, so ' Admin' clashes with 'admin';
                // only the given branch is searched, so a role stored with BranchId 0 never
                // clashes.
                cnt = _dbContext.tblRoles.Where(s => s.BranchId == BranchId && s.RoleName.Trim().ToLower() == RoleName.Trim().ToLower()).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            else
            {
                cnt = _dbContext.tblRoles.Where(s => s.BranchId == BranchId && s.RoleId != RoleId && s.RoleName.Trim().ToLower() == RoleName.Trim().ToLower()).Count();
                if (cnt == 0)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region RoleList_Download
        /// <summary>
        /// RoleList_Download
        /// </summary>
        /// <param name="SearchText"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public DataTable RoleList_Download(string SearchText, int BranchId)
        {
            // Same filter and sort as GetRoleList, with the four audit fields added for the
            // export.
            try
            {
                RoleList lst = new RoleList();
                lst.RoleLists = _dbContext.tblRoles
                .Where(s => s.BranchId == BranchId && s.RoleName.Contains(SearchText))
                .Select(s => new Role
                {
                    RoleId = s.RoleId,
                    RoleName = s.RoleName,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    UpdateDateTime = s.UpdateDateTime,
                }).OrderBy(s => s.RoleName).ToList();

                var dt = JsonConvert.SerializeObject(lst.RoleLists);
                DataTable pm = JsonConvert.DeserializeObject<DataTable>(dt);
                return pm;
            }
            catch (Exception ae)
            {
                // On any error the message goes to the console and null is returned, so callers
                // must check for null rather than expect an empty table.
                Console.WriteLine(ae.Message);
                return null;
            }
        }
        #endregion

        #region GetRoleLists
        /// <summary>
        /// GetRoleLists
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public IEnumerable<Role> GetRoleLists(int BranchId)
        {

            // Roles stored with BranchId 0 appear in every branch's list alongside that branch's
            // own roles; only active roles are kept, and ToList runs the query before returning.
            return _dbContext.tblRoles
                .Where(s => (s.BranchId == 0 || s.BranchId == BranchId) && s.IsActive == true)
                .Select(s => new Role
                {
                    RoleId = s.RoleId,
                    RoleName = s.RoleName,
                }).OrderBy(s => s.RoleName).ToList();
        }
        #endregion

        #region DeleteRole
        /// <summary>
        /// DeleteRole
        /// </summary>
        /// <param name="RoleId"></param>
        /// <returns></returns>
        public bool DeleteRole(int RoleId)
        {
            try
            {
                // For an unknown id Find returns null and Remove throws, so the method returns
                // false; an error from SaveChanges also returns false.
                tblRole _tblRole = _dbContext.tblRoles.Find(RoleId);
                _dbContext.tblRoles.Remove(_tblRole);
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
