/*
 * Holds one entry of a jobsheet: issue and out dates and times, a note, working hours, diagnostic,
 * cause, troubleshooting text and its location, an out flag, and branch and audit fields. It also
 * holds two child lists, one of JobsheetProduct and one of InterventionItems. A jobsheet number,
 * vehicle number and technician name ride along for display. No logic is attached.
 */
using System;
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class JobsheetDetail
    {
        public int JobsheetDetailId
        {
            get;
            set;
        }

        public int JobsheetId
        {
            get;
            set;
        }

        /// <summary>
        /// Each date and its time are separate non-nullable DateTime values; nothing combines them,
        /// and unset ones read as DateTime.MinValue.
        /// </summary>
        public DateTime IssueDate
        {
            get;
            set;
        }

        public DateTime IssueTime
        {
            get;
            set;
        }

        /// <summary>
        /// OutDate and OutTime hold DateTime.MinValue until set, and nothing here ties them to
        /// IsOut.
        /// </summary>
        public DateTime OutDate
        {
            get;
            set;
        }

        public DateTime OutTime
        {
            get;
            set;
        }

        public string Note
        {
            get;
            set;
        }

        /// <summary>
        /// WorkingHours is a nullable decimal and is not worked out here from the issue and out
        /// times.
        /// </summary>
        public decimal? WorkingHours
        {
            get;
            set;
        }

        public string Diagnostic
        {
            get;
            set;
        }

        public string CauseofFailure
        {
            get;
            set;
        }

        public string TroubleShooting
        {
            get;
            set;
        }

        public string LocationofTroubleshooting
        {
            get;
            set;
        }

        public bool IsOut
        {
            get;
            set;
        }
        
        public int BranchId
        {
            get;
            set;
        }

        public int? UserId
        {
            get;
            set;
        }
        
        public DateTime? InsertedDateTime
        {
            get;
            set;
        }
        
        public int? UpdateUserId
        {
            get;
            set;
        }
        
        public DateTime? UpdateDateTime
        {
            get;
            set;
        }
        
        /// <summary>
        /// Both lists are null until assigned. JobsheetProduct items carry their own
        /// JobsheetDetailId and JobsheetId, which this class does not set.
        /// </summary>
        public IList<JobsheetProduct> JobsheetProductLists
        {
            get;
            set;
        }
        
        public IList<InterventionItems> InterventionItemsLists
        {
            get;
            set;
        }
        
        /// <summary>
        /// JobsheetNo, VehicleNo and TechnicianName are display strings; there are no matching ids
        /// on this class to keep them in step with.
        /// </summary>
        public string JobsheetNo
        {
            get;
            set;
        }
        
        public string VehicleNo
        {
            get;
            set;
        }
        
        public string TechnicianName
        {
            get;
            set;
        }

    }

}
