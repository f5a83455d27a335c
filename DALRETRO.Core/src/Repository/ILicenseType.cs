/*
 * Declares a disposable contract for branch-scoped license types, covering bool-returning writes,
 * text search, a uniqueness check, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface ILicenseType : IDisposable
    {
        #region LicenseType
        bool AddLicenseType(LicenseType _LicenseType);
        bool UpdateLicenseType(LicenseType _LicenseType);
        LicenseType GetLicenseType(int LicenseTypeId);
        LicenseTypeList GetLicenseTypeList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, type id, branch id, and swapping the ints compiles silently.
        /// </summary>
        bool IsUniqueLicenseType(string LicenseType, int LicenseTypeId, int BranchId);
        bool DeleteLicenseType(int LicenseTypeId);
        DataTable LicenseTypeList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Lacks the List suffix used elsewhere but still returns a sequence of LicenseType for one
        /// branch.
        /// </summary>
        IEnumerable<LicenseType> FillLicenseType(int BranchId);
        #endregion
    }
}
