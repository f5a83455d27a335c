/*
 * Wraps a MakeDL behind the IMake interface and forwards every make operation to it with arguments
 * and results untouched. The list, download and fill methods share the branch filter; the first
 * two also take search text. No checks or error handling are added in this layer.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
  public class MakeBL
    {
        
        IMake _Make;
        public MakeBL()
        {
            // The sole dependency, fixed at construction; changing the data source means editing
            // this line.
            _Make = new MakeDL();
        }

        public bool AddMake(Make _Makes)
        {
            return _Make.AddMake(_Makes);
        }

        public bool UpdateMake(Make _Makes)
        {
            return _Make.UpdateMake(_Makes);
        }

        public Make GetMake(int MakeId)
        {
            return _Make.GetMake(MakeId);
        }

        public MakeList GetMakeList(string SearchText, int BranchId)
        {
            return _Make.GetMakeList(SearchText, BranchId);
        }

        /// <summary>
        /// Parameters run name, make id, branch. Both ints are interchangeable to the compiler, so
        /// keep the order when calling.
        /// </summary>
        public bool IsUniqueMake(string MakeName, int MakeId, int BranchId)
        {
            return _Make.IsUniqueMake(MakeName, MakeId, BranchId);

        }
        public bool DeleteMake(int MakeId)
        {
            return _Make.DeleteMake(MakeId);
        }

        public DataTable MakeList_Download(string SearchText, int BranchId)
        {
            return _Make.MakeList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// Branch-only lookup returning a sequence rather than the MakeList wrapper used by
        /// GetMakeList.
        /// </summary>
        public IEnumerable<Make> FillMakeList(int BranchId)
        {
            return _Make.FillMakeList(BranchId);
        }
    }
}
