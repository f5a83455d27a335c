/*
 * Forwards role operations to a RoleDL through IRole and returns its results unchanged. Two list
 * forms exist: GetRoleList, filtered by search text and branch and wrapped in RoleList, and
 * GetRoleLists, a sequence filtered by branch alone. Nothing is validated here.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;
using DALRETRO.DAL;
using System.Data;
namespace DALRETRO.BAL
{
    public class RoleBL
    {
        IRole role;
        public RoleBL()
        {
            // Each RoleBL makes its own RoleDL; no constructor accepts an IRole.
            role = new RoleDL();
        }

        public bool AddRole(Role _Role)
        {
            return role.AddRole(_Role);
        }

        public bool UpdateRole(Role _Role)
        {
            return role.UpdateRole(_Role);
        }

        public Role GetRole(int RoleId)
        {
            return role.GetRole(RoleId);
        }

        public RoleList GetRoleList(string SearchText, int BranchId)
        {
            return role.GetRoleList(SearchText, BranchId);
        }

        /// <summary>
        /// Role name, role id, branch, in that order; swapping the ints still compiles.
        /// </summary>
        public bool IsUniqueRole(string RoleName, int RoleId, int BranchId)
        {
            return role.IsUniqueRole(RoleName, RoleId, BranchId);
        }
        public DataTable RoleList_Download(string SearchText, int BranchId)
        {
            return role.RoleList_Download(SearchText, BranchId);
        }
        /// <summary>
        /// Differs from GetRoleList by one letter in its name but takes no search text and returns
        /// an IEnumerable.
        /// </summary>
        public IEnumerable<Role> GetRoleLists(int BranchId)
        {
            return role.GetRoleLists(BranchId);
        }
        public bool DeleteRole(int RoleId)
        {
            return role.DeleteRole(RoleId);
        }
    }
}
