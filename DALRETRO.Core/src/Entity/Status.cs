/*
 * Holds one status record with a name and a separate code, an active flag, a branch, and the audit
 * user ids and times.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Status
    {
        public int StatusId { get; set; }
        public string StatusName { get; set; }
        public string StatusCode { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
