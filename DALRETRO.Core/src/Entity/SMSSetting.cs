/*
 * Holds one SMS gateway setting: server URL and key, active and default flags, branch, and the
 * audit user ids and times.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class SMSSetting
    {
        public int SMSSettingId { get; set; }
        public string SMSServerURL { get; set; }
        public string SMSKey { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// IsDefault is only a per-record flag. This class does not limit how many settings are
        /// marked default.
        /// </summary>
        public bool IsDefault { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
