/*
 * Forwards employee-type operations to an EmployeeTypeDL created for each EmployeeTypeBL instance
 * and returns each IEmployeeType result unchanged, with no checks or exception handling here.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class EmployeeTypeBL
    {
        private IEmployeeType _EmployeeType;

        public EmployeeTypeBL()
        {
            this._EmployeeType = new EmployeeTypeDL();
        }

        public bool AddEmployeeType(EmployeeType _EmployeeTypes)
        {
            return _EmployeeType.AddEmployeeType(_EmployeeTypes);
        }

        public bool UpdateEmployeeType(EmployeeType _EmployeeTypes)
        {
            return _EmployeeType.UpdateEmployeeType(_EmployeeTypes);
        }

        public EmployeeType GetEmployeeType(int EmployeeTypeId)
        {
            return _EmployeeType.GetEmployeeType(EmployeeTypeId);
        }

        /// <summary>
        /// Returns the EmployeeTypeList wrapper from search text and a branch id.
        /// FillEmployeeTypeList gives a plain IEnumerable&lt;EmployeeType&gt; for a branch alone.
        /// </summary>
        public EmployeeTypeList GetEmployeeTypeList(string SearchText, int BranchId)
        {
            return _EmployeeType.GetEmployeeTypeList(SearchText, BranchId);
        }

        /// <summary>
        /// The string parameter EmployeeType shares the entity type's name but holds the name text.
        /// It goes to the data layer with the id and the branch id, and the bool comes back as is.
        /// </summary>
        public bool IsUniqueEmployeeType(string EmployeeType, int EmployeeTypeId, int BranchId)
        {
           return _EmployeeType.IsUniqueEmployeeType(EmployeeType, EmployeeTypeId, BranchId);
        }

        public bool DeleteEmployeeType(int EmployeeTypeId)
        {
            return _EmployeeType.DeleteEmployeeType(EmployeeTypeId);
        }

        public System.Data.DataTable EmployeeTypeList_Download(string SearchText, int BranchId)
        {
            return _EmployeeType.EmployeeTypeList_Download(SearchText, BranchId);
        }

        public IEnumerable<EmployeeType> FillEmployeeTypeList(int BranchId)
        {
            return _EmployeeType.FillEmployeeTypeList(BranchId);
        }
    }
}
