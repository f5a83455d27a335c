/*
 * Model record belonging to one make through MakeId and the tblMake reference. It has a remark,
 * active flag, audit fields and the vehicles of that model.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblMakeModel
    {
        public tblMakeModel()
        {
            // The vehicle set starts empty, so it is never null on a newly built model.
            this.tblVehicles = new HashSet<tblVehicle>();
        }
    
        public int MakeModelId { get; set; }
        public int MakeId { get; set; }
        public string ModelName { get; set; }
        public string Remark { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
    
        public virtual ICollection<tblVehicle> tblVehicles { get; set; }
        public virtual tblMake tblMake { get; set; }
    }
}
