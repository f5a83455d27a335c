/*
 * Job sheet for a vehicle service: number, date, vehicle, service type, unit, car manager and
 * technician. It holds its detail entries and the product requests raised against it.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblJobSheet
    {
        /// <summary>
        /// Both child sets start empty, so a new job sheet can collect details and product requests
        /// before it is stored.
        /// </summary>
        public tblJobSheet()
        {
            this.tblJobsheetProductRequests = new HashSet<tblJobsheetProductRequest>();
            this.tblJobsheetDetails = new HashSet<tblJobsheetDetail>();
        }
    
        public int JobsheetId { get; set; }
        public int VehicleId { get; set; }
        public int ServiceTypeId { get; set; }
        public int StructureUnitId { get; set; }
        public string JobsheetNo { get; set; }
        public System.DateTime JobsheetDate { get; set; }
        /// <summary>
        /// CarManagerId and TechnicianId are non-nullable here, unlike the nullable manager id on
        /// tblIntervention.
        /// </summary>
        public int CarManagerId { get; set; }
        public int TechnicianId { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual ICollection<tblJobsheetProductRequest> tblJobsheetProductRequests { get; set; }
        public virtual ICollection<tblJobsheetDetail> tblJobsheetDetails { get; set; }
    }
}
