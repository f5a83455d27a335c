/*
 * Declares a disposable contract for branch-scoped statuses, with bool-returning writes, text
 * search, separate name and code uniqueness checks, DataTable export and deletion.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    public interface IStatus : IDisposable
    {
        #region Status
        bool AddStatus(Status _Status);
        bool UpdateStatus(Status _Status);
        Status GetStatus(int StatusId);
        StatusList GetStatusList(string SearchText, int BranchId);
        bool IsUniqueStatusName(string StatusName, int StatusId, int BranchId);
        /// <summary>
        /// Same argument layout as IsUniqueStatusName, so checking both name and code takes two
        /// calls.
        /// </summary>
        bool IsUniqueStatusCode(string StatusCode, int StatusId, int BranchId);
        DataTable StatusList_Download(string SearchText, int BranchId);
        bool DeleteStatus(int StatusId);
        #endregion
    }
}
