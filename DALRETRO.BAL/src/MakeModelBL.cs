/*
 * Forwards make model operations to a MakeModelDL through IMakeModel, returning each data-layer
 * result unchanged. One reference is created per instance and used by every method. Add, update,
 * uniqueness and delete results are booleans straight from the data layer. Null entities or search
 * text are not intercepted here.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
   public class MakeModelBL
    {
        IMakeModel _MakeModel;
        public MakeModelBL()
        {
            // No constructor takes an IMakeModel, so replacing the implementation requires editing
            // this assignment.
            _MakeModel = new MakeModelDL();
        }

        public bool AddMakeModel(MakeModel _MakeModels)
        {
            return _MakeModel.AddMakeModel(_MakeModels);
        }

        public bool UpdateMakeModel(MakeModel _MakeModels)
        {
            return _MakeModel.UpdateMakeModel(_MakeModels);
        }

        public MakeModel GetMakeModel(int MakeModelId)
        {
            return _MakeModel.GetMakeModel(MakeModelId);
        }

        public MakeModelList GetMakeModelList(string SearchText, int BranchId)
        {
            return _MakeModel.GetMakeModelList(SearchText, BranchId);
        }

        /// <summary>
        /// The model name is checked with its own id and branch, in that order; the two ints can be
        /// swapped without a compile error, which would give a wrong answer.
        /// </summary>
        public bool IsUniqueMakeModel(string ModelName, int MakeModelId, int BranchId)
        {
            return _MakeModel.IsUniqueMakeModel(ModelName, MakeModelId, BranchId);

        }
        public bool DeleteMakeModel(int MakeModelId)
        {
            return _MakeModel.DeleteMakeModel(MakeModelId);
        }

        public DataTable MakeModelList_Download(string SearchText, int BranchId)
        {
            return _MakeModel.MakeModelList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// Branch-only lookup with no search text; returns whatever sequence MakeModelDL produces.
        /// </summary>
        public IEnumerable<MakeModel> FillMakeModelList(int BranchId)
        {
            return _MakeModel.FillMakeModelList(BranchId);
        }
    }
}
