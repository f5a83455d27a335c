/*
 * Declares a disposable contract for jobsheets, covering bool-returning writes, branch-scoped
 * search and DataTable export, a maximum-number lookup and a detailed read.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;

    public interface IJobsheet : IDisposable
    {
        #region Jobsheet
        bool AddJobsheet(Jobsheet _Jobsheet);
        bool UpdateJobsheet(Jobsheet _Jobsheet);
        Jobsheet GetJobsheet(int JobsheetId);
        JobsheetList GetJobsheetList(string SearchText, int BranchId);
        DataTable JobsheetList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Returns the number as a string, so any arithmetic on it is left to the caller.
        /// </summary>
        string GetMaxJobsheetNo();
        bool DeleteJobsheet(int JobsheetId);
        /// <summary>
        /// Takes the same id as GetJobsheet but is a separate call returning the same type.
        /// </summary>
        Jobsheet GetJobsheetDetails(int JobsheetId);
        #endregion
    }
}
