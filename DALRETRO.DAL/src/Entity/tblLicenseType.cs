/*
 * Licence-type lookup record with a name, free-text remark, active flag, branch id and nullable
 * audit fields for who created or last changed it.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblLicenseType
    {
        public int LicenseTypeId { get; set; }
        public string LicenseTypeName { get; set; }
        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
