/*
 * Passes branch operations through to a BranchDL created for each BranchBL instance, returning
 * each IBranch result unchanged with no checks of its own.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;

namespace DALRETRO.BAL
{
    public class BranchBL
    {
        private IBranch _Branch;

        public BranchBL()
        {
            this._Branch = new BranchDL();
        }

        public bool AddBranch(Branch _Branches)
        {
            return _Branch.AddBranch(_Branches);
        }

        public bool UpdateBranch(Branch _Branches)
        {
            return _Branch.UpdateBranch(_Branches);
        }

        public Branch GetBranch(int BranchId)
        {
            return _Branch.GetBranch(BranchId);
        }

        /// <summary>
        /// Takes only search text, with no branch id, unlike most other list methods in this layer.
        /// </summary>
        public BranchList GetBranchList(string SearchText)
        {
            return _Branch.GetBranchList(SearchText);
        }

        public bool IsUniqueBranch(string BranchName, int BranchId)
        {
            return _Branch.IsUniqueBranch(BranchName, BranchId);
        }

        public bool DeleteBranch(int BranchId)
        {
            return _Branch.DeleteBranch(BranchId);
        }

        /// <summary>
        /// The download, by contrast, takes a branch id alongside the search text and forwards
        /// both.
        /// </summary>
        public System.Data.DataTable BranchList_Download(string SearchText, int BranchId)
        {
            return _Branch.BranchList_Download(SearchText, BranchId);
        }
    }
}
