/*
 * Passes jobsheet detail calls straight to a JobsheetDetailDL held through the IJobsheetDetail
 * interface. Each method hands on its arguments unchanged and returns the data layer's result as
 * is. No validation, caching or exception handling happens here.
 */
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;
using DALRETRO.DAL;
using System.Data;

namespace DALRETRO.BAL
{
    public class JobsheetDetailBL
    {
        /// <summary>
        /// The only state, assigned once in the constructor; every method goes through it.
        /// </summary>
        IJobsheetDetail jobsheetDetail;
        public JobsheetDetailBL()
        {
            // No constructor accepts an IJobsheetDetail, so using another implementation, for
            // example in a test, means editing this line.
            jobsheetDetail = new JobsheetDetailDL();
        }

        public bool AddJobsheetDetail(JobsheetDetail _JobsheetDetail)
        {
            return jobsheetDetail.AddJobsheetDetail(_JobsheetDetail);
        }

        public bool UpdateJobsheetDetail(JobsheetDetail _JobsheetDetail)
        {
            return jobsheetDetail.UpdateJobsheetDetail(_JobsheetDetail);
        }

        public JobsheetDetail GetJobsheetDetail(int JobsheetDetailId)
        {
            return jobsheetDetail.GetJobsheetDetail(JobsheetDetailId);
        }

        public JobsheetDetailList GetJobsheetDetailList(string SearchText, int BranchId)
        {
            return jobsheetDetail.GetJobsheetDetailList(SearchText, BranchId);
        }

        public DataTable JobsheetDetailList_Download(string SearchText, int BranchId)
        {
            return jobsheetDetail.JobsheetDetailList_Download(SearchText, BranchId);
        }

        public bool DeleteJobsheetDetail(int JobsheetDetailId)
        {
            return jobsheetDetail.DeleteJobsheetDetail(JobsheetDetailId);
        }

        /// <summary>
        /// Takes a jobsheet id, not a detail id, and returns the parent Jobsheet type, unlike
        /// GetJobsheetDetail, which looks up one JobsheetDetail by its own id.
        /// </summary>
        public Jobsheet GetJobSheetDetails(int JobSheetId)
        {
            return jobsheetDetail.GetJobSheetDetails(JobSheetId);
        }
    }
}
