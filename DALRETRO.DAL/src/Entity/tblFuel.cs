/*
 * Fuel lookup record with name, active flag, branch, audit fields and the vehicles that use it.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblFuel
    {
        public tblFuel()
        {
            // Starting the vehicle set empty lets callers add to it on a new object without a null
            // check.
            this.tblVehicles = new HashSet<tblVehicle>();
        }
    
        public int FuelId { get; set; }
        public string FuelName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblVehicle> tblVehicles { get; set; }
    }
}
