/*
 * Relays license type operations to a LicenseTypeDL through the ILicenseType interface, unchanged
 * in both directions. The list, download and fill methods differ only in shape: a LicenseTypeList,
 * a DataTable, or a sequence for one branch with no search text. The class adds no rules of its
 * own.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
   public class LicenseTypeBL
    {
        ILicenseType _LicenseType;
        public LicenseTypeBL()
        {
            // Created per instance with no way to inject it, so tests of this class exercise the
            // real data layer.
            _LicenseType = new LicenseTypeDL();
        }

        public bool AddLicenseType(LicenseType _LicenseTypes)
        {
            return _LicenseType.AddLicenseType(_LicenseTypes);
        }

        public bool UpdateLicenseType(LicenseType _LicenseTypes)
        {
            return _LicenseType.UpdateLicenseType(_LicenseTypes);
        }

        public LicenseType GetLicenseType(int LicenseTypeId)
        {
            return _LicenseType.GetLicenseType(LicenseTypeId);
        }

        public LicenseTypeList GetLicenseTypeList(string SearchText, int BranchId)
        {
            return _LicenseType.GetLicenseTypeList(SearchText, BranchId);
        }

        /// <summary>
        /// Name, own id, branch, in that order; swapping the two int arguments compiles and
        /// silently changes the query.
        /// </summary>
        public bool IsUniqueLicenseType(string LicenseType, int LicenseTypeId,int BranchId)
        {
            return _LicenseType.IsUniqueLicenseType(LicenseType, LicenseTypeId,BranchId);

        }
        public bool DeleteLicenseType(int LicenseTypeId)
        {
            return _LicenseType.DeleteLicenseType(LicenseTypeId);
        }

        /// <summary>
        /// Same search text and branch as GetLicenseTypeList, but returned as a DataTable instead
        /// of the LicenseTypeList entity.
        /// </summary>
        public DataTable LicenseTypeList_Download(string SearchText, int BranchId)
        {
            return _LicenseType.LicenseTypeList_Download(SearchText, BranchId);
        }
       /// <summary>
       /// Takes a branch only, no search text. The sequence is handed back exactly as LicenseTypeDL
       /// returns it.
       /// </summary>
       public IEnumerable<LicenseType> FillLicenseType(int BranchId)
       {
           return _LicenseType.FillLicenseType( BranchId);
           
       }
    }
}
