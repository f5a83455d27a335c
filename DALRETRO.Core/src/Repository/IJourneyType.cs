/*
 * Declares a disposable contract for branch-scoped journey types. It has writes, search, a
 * uniqueness check, deletion and DataTable export, but no pick-list call.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;

    public interface IJourneyType : IDisposable
    {
        #region JourneyType
        bool AddJourneyType(JourneyType _JourneyType);
        bool UpdateJourneyType(JourneyType _JourneyType);
        JourneyType GetJourneyType(int JourneyTypeId);
        JourneyTypeList GetJourneyTypeList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, type id, branch id; the two ints can be swapped without a
        /// compile error.
        /// </summary>
        bool IsUniqueJourneyType(string JourneyType, int JourneyTypeId, int BranchId);
        bool DeleteJourneyType(int JourneyTypeId);
        DataTable JourneyTypeList_Download(string SearchText, int BranchId);
        #endregion
    }
}
