/*
 * Relays permit operations to a PermitDL through IPermit, passing arguments on and returning
 * results without change. The single data-layer reference is created per instance. The list,
 * download and fill methods share a branch filter; only the first two also take search text. No
 * validation happens in this layer.
 */
using System.Collections.Generic;
using DALRETRO.DAL;
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class PermitBL
    {
        IPermit _permit;
        public PermitBL()
        {
            // Hard-wired here; there is no constructor that accepts an IPermit from outside.
            _permit = new PermitDL();
        }

        public bool AddPermit(Permit _Permits)
        {
            return _permit.AddPermit(_Permits);
        }

        public bool UpdatePermit(Permit _Permits)
        {
            return _permit.UpdatePermit(_Permits);
        }

        public Permit GetPermit(int PermitId)
        {
            return _permit.GetPermit(PermitId);
        }

        public PermitList GetPermitList(string SearchText, int BranchId)
        {
            return _permit.GetPermitList(SearchText, BranchId);
        }

        /// <summary>
        /// Name, permit id, branch, in that order; the two ints are easy to swap without a compile
        /// error.
        /// </summary>
        public bool IsUniquePermit(string PermitName, int PermitId, int BranchId)
        {
            return _permit.IsUniquePermit(PermitName, PermitId, BranchId);

        }
        public bool DeletePermit(int PermitId)
        {
            return _permit.DeletePermit(PermitId);
        }

        public DataTable PermitList_Download(string SearchText, int BranchId)
        {
            return _permit.PermitList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// Branch-only sequence, unlike GetPermitList, which also filters by search text and wraps
        /// the result in PermitList.
        /// </summary>
        public IEnumerable<Permit> FillPermitList(int BranchId)
        {
            return _permit.FillPermitList(BranchId);
        }
    }

}
