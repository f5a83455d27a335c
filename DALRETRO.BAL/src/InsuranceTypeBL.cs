/*
 * Forwards insurance-type operations to an InsuranceTypeDL created in the constructor and returns
 * each IInsuranceType result unchanged. No argument is checked and no exception is caught here.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class InsuranceTypeBL
    {
        private IInsuranceType _InsuranceType;

        public InsuranceTypeBL()
        {
            this._InsuranceType = new InsuranceTypeDL();
        }

        public bool AddInsuranceType(InsuranceType _InsuranceTypes)
        {
            return _InsuranceType.AddInsuranceType(_InsuranceTypes);
        }

        public bool UpdateInsuranceType(InsuranceType _InsuranceTypes)
        {
            return _InsuranceType.UpdateInsuranceType(_InsuranceTypes);
        }

        public InsuranceType GetInsuranceType(int InsuranceTypeId)
        {
            return _InsuranceType.GetInsuranceType(InsuranceTypeId);
        }

        public InsuranceTypeList GetInsuranceTypeList(string SearchText, int BranchId)
        {
            return _InsuranceType.GetInsuranceTypeList(SearchText, BranchId);
        }

        /// <summary>
        /// The string parameter InsuranceType hides the type name within this method. It carries
        /// the name text, which is sent with the id and the branch id, and the bool comes back
        /// unchanged.
        /// </summary>
        public bool IsUniqueInsuranceType(string InsuranceType, int InsuranceTypeId, int BranchId)
        {
           return _InsuranceType.IsUniqueInsuranceType(InsuranceType, InsuranceTypeId, BranchId);
        }

        public bool DeleteInsuranceType(int InsuranceTypeId)
        {
            return _InsuranceType.DeleteInsuranceType(InsuranceTypeId);
        }

        public System.Data.DataTable InsuranceTypeList_Download(string SearchText, int BranchId)
        {
            return _InsuranceType.InsuranceTypeList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// Unlike the Fill*List methods elsewhere, this one has no List suffix. It still returns
        /// IEnumerable&lt;InsuranceType&gt; for a branch, with no search text.
        /// </summary>
        public IEnumerable<InsuranceType> FillInsuranceType(int BranchId)
        {
            return _InsuranceType.FillInsuranceType(BranchId);
        }
    }
}
