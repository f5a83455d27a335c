/*
 * Insurance-type lookup record: a name, active flag and branch id, plus nullable creator and
 * updater ids with their times.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblInsuranceType
    {
        public int InsuranceTypeId { get; set; }
        public string InsuranceTypeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
