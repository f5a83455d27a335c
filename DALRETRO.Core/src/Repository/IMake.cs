/*
 * Declares a disposable contract for branch-scoped vehicle makes. It has bool-returning writes,
 * text search, a uniqueness check, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;


    public interface IMake : IDisposable
    {

        #region Make

        bool AddMake(Make _Make);

        bool UpdateMake(Make _Make);

        Make GetMake(int MakeId);

        MakeList GetMakeList(string SearchText, int BranchId);

        /// <summary>
        /// Argument order is name, make id, branch id; both ints are interchangeable to the
        /// compiler.
        /// </summary>
        bool IsUniqueMake(string MakeName, int MakeId, int BranchId);

        bool DeleteMake(int MakeId);

        DataTable MakeList_Download(string SearchText, int BranchId);

        IEnumerable<Make> FillMakeList(int BranchId);

        #endregion

    }
}
