/*
 * Declares a disposable contract for branch-scoped make models, with bool-returning writes, text
 * search, a name uniqueness check, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IMakeModel : IDisposable
    {
        #region MakeModel

        bool AddMakeModel(MakeModel _MakeModel);

        bool UpdateMakeModel(MakeModel _MakeModel);

        MakeModel GetMakeModel(int MakeModelId);

        MakeModelList GetMakeModelList(string SearchText, int BranchId);

        /// <summary>
        /// Takes model name, model id and branch, with no make id among its arguments.
        /// </summary>
        bool IsUniqueMakeModel(string ModelName, int MakeModelId, int BranchId);

        bool DeleteMakeModel(int MakeModelId);

        DataTable MakeModelList_Download(string SearchText, int BranchId);

        /// <summary>
        /// Takes only a branch id, so no make id is available here for narrowing.
        /// </summary>
        IEnumerable<MakeModel> FillMakeModelList(int BranchId);

        #endregion
    }
}
