/*
 * Declares a disposable contract for branch-scoped roles, covering bool-returning writes, text
 * search, a uniqueness check, DataTable export, a role pick list and deletion.
 */
namespace DALRETRO.Core.Repository
{
    using System.Data;
    using DALRETRO.Core.Entity;
    using System;
    using System.Collections.Generic;

    public interface IRole : IDisposable
    {
        #region Role

        bool AddRole(Role _Role);
        bool UpdateRole(Role _Role);
        Role GetRole(int RoleId);
        RoleList GetRoleList(string SearchText,int BranchId);
        /// <summary>
        /// Argument order is role name, role id, branch id; swapping the ints compiles.
        /// </summary>
        bool IsUniqueRole(string RoleName,int RoleId,int BranchId);
        DataTable RoleList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Takes only a branch id and yields plain Role items.
        /// </summary>
        IEnumerable<Role> GetRoleLists(int BranchId);

        bool DeleteRole(int RoleId);

        #endregion
    }
}
