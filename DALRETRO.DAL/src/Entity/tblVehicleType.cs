/*
 * Describes one vehicle category and holds the collection of vehicles assigned to it, alongside
 * activity, branch and audit fields.
 */
using System;
using System.Collections.Generic;

namespace DALRETRO.DAL.Entity
{
    public partial class tblVehicleType
    {
        public tblVehicleType()
        {
            // The collection starts empty, so tblVehicles is never null on a new instance and
            // vehicles can be added without a null check.
            this.tblVehicles = new HashSet<tblVehicle>();
        }

        public int VehicleTypeId { get; set; }
        public string VehicleTypeName { get; set; }
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        /// <summary>
        /// Named LastUpdateDateTime here, unlike UpdateDateTime in the vehicle and return records.
        /// </summary>
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }

        public virtual ICollection<tblVehicle> tblVehicles { get; set; }
    }
}
