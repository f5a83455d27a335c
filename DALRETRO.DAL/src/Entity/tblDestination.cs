/*
 * Destination lookup record with a name, active flag, branch id and audit fields. The creating and
 * updating user ids and their times are nullable, so they may be absent.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblDestination
    {
        public int DestinationId { get; set; }
        public string DestinationName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
