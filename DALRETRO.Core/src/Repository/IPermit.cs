/*
 * Declares a disposable contract for branch-scoped permits, covering bool-returning writes, text
 * search, a uniqueness check, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IPermit : IDisposable
    {
        #region Permit
        bool AddPermit(Permit _Permit);
        bool UpdatePermit(Permit _Permit);
        Permit GetPermit(int PermitId);
        PermitList GetPermitList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, permit id, branch id; swapping the two ints still compiles.
        /// </summary>
        bool IsUniquePermit(string PermitName, int PermitId, int BranchId);
        bool DeletePermit(int PermitId);
        DataTable PermitList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Takes only a branch id and yields plain Permit items.
        /// </summary>
        IEnumerable<Permit> FillPermitList(int BranchId);
        #endregion
    }
}
