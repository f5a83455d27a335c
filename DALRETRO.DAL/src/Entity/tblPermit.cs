/*
 * Permit lookup record with name, active flag, branch, audit fields and the vehicles holding that
 * permit.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblPermit
    {
        public tblPermit()
        {
            // Creating the set here keeps tblVehicles non-null, so vehicles can be added to a new
            // permit at once.
            this.tblVehicles = new HashSet<tblVehicle>();
        }
    
        public int PermitId { get; set; }
        public string PermitName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblVehicle> tblVehicles { get; set; }
    }
}
