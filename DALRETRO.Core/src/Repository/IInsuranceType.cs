/*
 * Declares a disposable contract for branch-scoped insurance types. It covers writes returning
 * bool, text search, a uniqueness check, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IInsuranceType : IDisposable
    {
        #region InsuranceType

        bool AddInsuranceType(InsuranceType _InsuranceType);
        bool UpdateInsuranceType(InsuranceType _InsuranceType);
        InsuranceType GetInsuranceType(int InsuranceTypeId);
        InsuranceTypeList GetInsuranceTypeList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, type id, branch id. The two ints are interchangeable to the
        /// compiler, so order must be kept by hand.
        /// </summary>
        bool IsUniqueInsuranceType(string InsuranceType, int InsuranceTypeId, int BranchId);
        bool DeleteInsuranceType(int InsuranceTypeId);
        DataTable InsuranceTypeList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Named without the List suffix its siblings use, yet it returns a sequence of
        /// InsuranceType.
        /// </summary>
        IEnumerable<InsuranceType> FillInsuranceType(int BranchId);
        #endregion
    }
}
