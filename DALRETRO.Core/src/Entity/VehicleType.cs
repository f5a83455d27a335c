/*
 * Holds one vehicle type record: its id, name, active flag and branch, plus the nullable ids and
 * times of the users who inserted and last updated it.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class VehicleType
    {
        public int VehicleTypeId { get; set; }
        public string VehicleTypeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    }
}
