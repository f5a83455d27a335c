/*
 * Forwards jobsheet operations to a JobsheetDL created for each JobsheetBL instance and returns
 * each IJobsheet result unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;

namespace DALRETRO.BAL
{
    public class JobsheetBL
    {
        private IJobsheet jobSheet;

        public JobsheetBL()
        {
            this.jobSheet = new JobsheetDL();
        }

        public bool AddJobsheet(Jobsheet _Jobsheet)
        {
            return jobSheet.AddJobsheet(_Jobsheet);
        }

        public bool UpdateJobsheet(Jobsheet _Jobsheet)
        {
            return jobSheet.UpdateJobsheet(_Jobsheet);
        }

        public Jobsheet GetJobsheet(int JobsheetId)
        {
            return jobSheet.GetJobsheet(JobsheetId);
        }

        public JobsheetList GetJobsheetList(string SearchText, int BranchId)
        {
            return jobSheet.GetJobsheetList(SearchText, BranchId);
        }

        public System.Data.DataTable JobsheetList_Download(string SearchText, int BranchId)
        {
            return jobSheet.JobsheetList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// Returns the data layer's string as is. No parsing, incrementing or formatting of the
        /// number happens here, so the value is exactly what the data layer produced.
        /// </summary>
        public string GetMaxJobsheetNo()
        {
            return jobSheet.GetMaxJobsheetNo();
        }

        public bool DeleteJobsheet(int JobsheetId)
        {
            return jobSheet.DeleteJobsheet(JobsheetId);
        }

        /// <summary>
        /// GetJobsheet and GetJobsheetDetails take the same id and both return a Jobsheet, but they
        /// reach different IJobsheet members, so the choice decides which data-layer query runs.
        /// </summary>
        public Jobsheet GetJobsheetDetails(int JobsheetId)
        {
            return jobSheet.GetJobsheetDetails(JobsheetId);
        }
    }
}
