/*
 * Declares branch data access: add, update, delete, fetch one, search by text, export a DataTable,
 * and check that a name is unique. The export also takes a branch id.
 */
using System;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface IBranch : IDisposable
    {
        bool AddBranch(Branch _Branch);
        bool UpdateBranch(Branch _Branch);
        Branch GetBranch(int BranchId);
        BranchList GetBranchList(string SearchText);
        bool IsUniqueBranch(string BranchName, int BranchId);
        bool DeleteBranch(int BranchId);
        DataTable BranchList_Download(string SearchText, int BranchId);

    }
}
