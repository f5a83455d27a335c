/*
 * SMS gateway settings per branch: server URL, key, active and default flags, and audit fields.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblSMSSetting
    {
        public int SMSSettingId { get; set; }
        public string SMSServerURL { get; set; }
        public string SMSKey { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Nothing in this class keeps IsDefault to one row per branch.
        /// </summary>
        public bool IsDefault { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
