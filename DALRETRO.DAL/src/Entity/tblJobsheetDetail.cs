/*
 * One work entry on a job sheet. It holds issue and out dates and times, notes, working hours,
 * diagnosis, cause and troubleshooting text, and the product requests made for it.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    
    public class tblJobsheetDetail
    {
        public tblJobsheetDetail()
        {
            this.tblJobsheetProductRequests = new HashSet<tblJobsheetProductRequest>();
        }
    
        public int JobsheetDetailId { get; set; }
        public int JobsheetId { get; set; }
        public System.DateTime IssueDate { get; set; }
        /// <summary>
        /// Date and time are kept in separate DateTime properties, and each carries a full DateTime
        /// value.
        /// </summary>
        public System.DateTime IssueTime { get; set; }
        public string Note { get; set; }
        public Nullable<decimal> WorkingHours { get; set; }
        public string Diagnostic { get; set; }
        public string CauseofFailure { get; set; }
        public string TroubleShooting { get; set; }
        public string LocationofTroubleshooting { get; set; }
        public bool IsOut { get; set; }
        /// <summary>
        /// OutDate and OutTime are not nullable. While IsOut is false they still hold a value,
        /// which is DateTime.MinValue if never set.
        /// </summary>
        public System.DateTime OutDate { get; set; }
        public System.DateTime OutTime { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual tblJobSheet tblJobSheet { get; set; }
        public virtual ICollection<tblJobsheetProductRequest> tblJobsheetProductRequests { get; set; }
    }
}
