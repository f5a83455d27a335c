/*
 * Groups a procurement's header data (supplier, date and payment details) with a list of its
 * ProcurementDetail lines.
 */
using DALRETRO.Core.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class ProcurementDetailModel
    {
        public int ProcurementDetailId { get; set; }
        public int ProcurementId { get; set; }
        public int SupplierId { get; set; }        
        public DateTime ProcurementDate { get; set; }
        /// <summary>
        /// lProcurementDate is a string kept beside the DateTime ProcurementDate; nothing here
        /// keeps the two in step.
        /// </summary>
        public string lProcurementDate { get; set; }
        public IList<ProcurementDetail> ProcurementDetailLists { get; set; }

        public int PaymentMode { get; set; }
        public Nullable<System.DateTime> ChequeDate { get; set; }
        public string ChequeNumber { get; set; }
        public string BankName { get; set; }
    }
}
