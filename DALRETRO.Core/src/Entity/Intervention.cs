/*
 * Holds one intervention on a vehicle, tied to a booking detail. It carries ids for service chef,
 * car manager, vehicle, structure unit and service type, optional request and deadline dates, and
 * a findings remark. It also carries approval and in-process flags, audit fields, display names
 * and a list of InterventionItems. InterventionItems links an intervention to a checklist item and
 * carries that item's name. Neither type has logic.
 */
using System;
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class Intervention
    {
        public int InterventionId
        {
            get;
            set;
        }

        /// <summary>
        /// The linked ids are all non-nullable ints, so an unset link reads as 0 rather than null.
        /// </summary>
        public int ServiceChefId
        {
            get;
            set;
        }

        public int BookingDetailId
        {
            get;
            set;
        }

        public int CarManagerId
        {
            get;
            set;
        }

        public int VehicleId
        {
            get;
            set;
        }

        public int StructureUnitId
        {
            get;
            set;
        }

        public int ServiceTypeId
        {
            get;
            set;
        }
	    
        /// <summary>
        /// RequestDate and DeadlineDate are nullable, and no order between them is checked here.
        /// </summary>
        public DateTime? RequestDate
        {
            get;
            set;
        }

        public DateTime? DeadlineDate
        {
            get;
            set;
        }

        public string FindingsRemark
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
        /// VehicleNo, CarManagerName, ServiceChefName and ServiceType are display strings filled
        /// apart from the ids and not kept in step with them. ServiceType is text, while
        /// ServiceTypeId holds the id.
        /// </summary>
        public string VehicleNo
        {
            get;
            set;
        }

        public string CarManagerName
        {
            get;
            set;
        }

        public string ServiceChefName
        {
            get;
            set;
        }

        public string ServiceType
        {
            get;
            set;
        }

        /// <summary>
        /// IsApproved and IsInProcess are independent, and both are false on a new instance.
        /// </summary>
        public bool IsApproved
        {
            get;
            set;
        }
        
        public bool IsInProcess
        {
            get;
            set;
        }

        /// <summary>
        /// The item list is null until assigned. Each item carries its own InterventionId, which
        /// this class neither sets nor checks.
        /// </summary>
        public IList<InterventionItems> InterventionItemsLists
        {
            get;
            set;
        }

    }

    /// <summary>
    /// JobsheetDetail also holds a list of InterventionItems, so this type is shared by both
    /// holders.
    /// </summary>
    public class InterventionItems
    {
        public int InterventionItemId
        {
            get;
            set;
        }
        public int InterventionId
        {
            get;
            set;
        }
        public int CheckItemId
        {
            get;
            set;
        }

        public string ChecklistItemName
        {
            get;
            set;
        }
    }
}
