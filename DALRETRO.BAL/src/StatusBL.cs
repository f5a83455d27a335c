/*
 * Forwards status operations to a StatusDL through IStatus, with arguments and results passed
 * through unchanged. Uniqueness is checked separately for the status name and the status code,
 * with a method for each. List and download share the search text and branch filters. No
 * validation is done here.
 */
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class StatusBL
    {
        IStatus _Status;
        public StatusBL()
        {
            // The sole dependency, fixed at construction.
            _Status = new StatusDL();
        }

        public bool AddStatus(Status _Statu)
        {
            return _Status.AddStatus(_Statu);
        }

        public bool UpdateStatus(Status _Statu)
        {
            return _Status.UpdateStatus(_Statu);
        }

        public Status GetStatus(int StatusId)
        {
            return _Status.GetStatus(StatusId);
        }

        public StatusList GetStatusList(string SearchText, int BranchId)
        {
            return _Status.GetStatusList(SearchText, BranchId);
        }

        /// <summary>
        /// Checks the name only; a clashing code is not detected unless IsUniqueStatusCode is also
        /// called.
        /// </summary>
        public bool IsUniqueStatusName(string StatusName, int StatusId, int BranchId)
        {
           return _Status.IsUniqueStatusName(StatusName, StatusId, BranchId);
        }

        /// <summary>
        /// Value, status id, branch, in that order; the two ints compile either way round.
        /// </summary>
        public bool IsUniqueStatusCode(string StatusCode, int StatusId, int BranchId)
        {
            return _Status.IsUniqueStatusCode(StatusCode, StatusId, BranchId);
        }



        public DataTable StatusList_Download(string SearchText, int BranchId)
        {
            return _Status.StatusList_Download(SearchText, BranchId);
        }

        public bool DeleteStatus(int StatusId)
        {
            return _Status.DeleteStatus(StatusId);
        }
    }
}
