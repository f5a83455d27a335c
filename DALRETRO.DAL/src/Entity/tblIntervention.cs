/*
 * Intervention request for one vehicle. It records who asked for it and who managed it, the
 * service type and unit, request and deadline dates, findings, and approval and progress flags.
 * The checklist items are attached through tblInterventionItem rows.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblIntervention
    {
        public tblIntervention()
        {
            this.tblInterventionItems = new HashSet<tblInterventionItem>();
        }
    
        public int InterventionId { get; set; }
        /// <summary>
        /// ServiceChefId and CarManagerId are nullable, while VehicleId, StructureUnitId and
        /// ServiceTypeId are required ints.
        /// </summary>
        public Nullable<int> ServiceChefId { get; set; }
        public Nullable<int> CarManagerId { get; set; }
        public int VehicleId { get; set; }
        public int StructureUnitId { get; set; }
        public int ServiceTypeId { get; set; }
        public Nullable<System.DateTime> RequestDate { get; set; }
        public Nullable<System.DateTime> DeadlineDate { get; set; }
        public string FindingsRemark { get; set; }
        /// <summary>
        /// IsApproved and IsInProcess are independent bools, so all four combinations can be
        /// stored.
        /// </summary>
        public bool IsApproved { get; set; }
        public bool IsInProcess { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual ICollection<tblInterventionItem> tblInterventionItems { get; set; }
    }
}
