/*
 * Describes an intervention request on a vehicle. It links service chef, car manager, booking
 * detail, structure unit and service type ids, holds approval and in-process flags, and carries
 * its check items as a list. InterventionItems rows point back through InterventionId and name a
 * check item by id and by text. No validation attributes are applied, so none of these fields is
 * checked on binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class InterventionModel
    {
        public int InterventionId { get; set; }
        public int ServiceChefId { get; set; }
        public int BookingDetailId { get; set; }
        public int CarManagerId { get; set; }
        public int VehicleId { get; set; }
        public int StructureUnitId { get; set; }
        public int ServiceTypeId { get; set; }
        public DateTime? RequestDate { get; set; }
        /// <summary>
        /// DeadlineDate is free text while RequestDate is a nullable DateTime; lRequestDate is a
        /// separate string.
        /// </summary>
        public string DeadlineDate { get; set; }
        public string FindingsRemark { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        public string StatusClass { get; set; }
        public string lRequestDate { get; set; }
        public string ServiceChefName { get; set; }
        public string VehicleNo { get; set; }
        public string CarManagerName { get; set; }
        public string ServiceType { get; set; }
        public bool IsApproved { get; set; }
        public bool IsInProcess { get; set; }
        public IList<InterventionItems> InterventionItemList { get; set; }
    }

    public class InterventionItems
    {
        public int InterventionItemId { get; set; }
        public int InterventionId { get; set; }
        public int CheckItemId { get; set; }
        public string CheckListItemName { get; set; }
    }
}
