/*
 * Vehicle make record with name, active flag, branch and audit fields, holding both its models and
 * the vehicles of that make.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblMake
    {
        public tblMake()
        {
            // Both sets start empty, so a new make can be given models and vehicles without a null
            // check.
            this.tblMakeModels = new HashSet<tblMakeModel>();
            this.tblVehicles = new HashSet<tblVehicle>();
        }
    
        public int MakeId { get; set; }
        public string MakeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblMakeModel> tblMakeModels { get; set; }
        public virtual ICollection<tblVehicle> tblVehicles { get; set; }
    }
}
