/*
 * Declares a disposable contract for jobsheet detail rows. It offers branch-scoped search and
 * export and a read that returns a whole Jobsheet.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;

    public interface IJobsheetDetail : IDisposable
    {
        #region JobsheetDetail

        bool AddJobsheetDetail(JobsheetDetail _JobsheetDetail);

        bool UpdateJobsheetDetail(JobsheetDetail _JobsheetDetail);

        JobsheetDetail GetJobsheetDetail(int JobsheetDetailId);

        JobsheetDetailList GetJobsheetDetailList(string SearchText, int BranchId);

        DataTable JobsheetDetailList_Download(string SearchText, int BranchId);

        bool DeleteJobsheetDetail(int JobsheetDetailId);

        /// <summary>
        /// Returns a Jobsheet, not a JobsheetDetail. Its name differs from
        /// IJobsheet.GetJobsheetDetails only in letter case, and C# treats these as distinct names.
        /// </summary>
        Jobsheet GetJobSheetDetails(int JobSheetId);
        #endregion
    }
}
