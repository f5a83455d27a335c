/*
 * Procurement header tying a supplier purchase to a job sheet on a given date, with branch, audit
 * fields and its detail lines.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblProcurement
    {
        public tblProcurement()
        {
            // The detail set starts empty, so lines can be added before the header is stored.
            this.tblProcurementDetails = new HashSet<tblProcurementDetail>();
        }
    
        public int ProcurementId { get; set; }
        public int JobsheetId { get; set; }
        public int SupplierId { get; set; }
        public System.DateTime ProcurementDate { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual ICollection<tblProcurementDetail> tblProcurementDetails { get; set; }
    }
}
