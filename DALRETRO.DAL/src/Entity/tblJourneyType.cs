/*
 * Journey-type lookup record holding a name, active flag and branch id. It also has nullable
 * creator and updater ids and the matching insert and update times.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblJourneyType
    {
        public int JourneyTypeId { get; set; }
        public string JourneyTypeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
