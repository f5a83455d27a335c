/*
 * Declares a disposable contract for branch-scoped service types, with bool-returning writes, text
 * search, a uniqueness check, DataTable export, a pick list and deletion.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IServiceType : IDisposable
    {
        #region ServiceType

        bool AddServiceType(ServiceType _ServiceType);
        bool UpdateServiceType(ServiceType _ServiceType);
        ServiceType GetServiceType(int ServiceTypeId);
        ServiceTypeList GetServiceTypeList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, type id, branch id, and swapping the two ints compiles silently.
        /// </summary>
        bool IsUniqueServiceType(string ServiceType, int ServiceTypeId, int BranchId);
        DataTable ServiceTypeList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Takes only a branch id and yields plain ServiceType items.
        /// </summary>
        IEnumerable<ServiceType> FillServiceTypeList(int BranchId);
        bool DeleteServiceType(int ServiceTypeId);

        #endregion
    }
}
