/*
 * Holds a jobsheet header for a vehicle: vehicle, service type, structure unit, car manager and
 * technician ids, a number and date, and branch and audit fields. It also carries display strings
 * for the vehicle, make, model, average and people. It has no behaviour.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Jobsheet
    {
        public int JobsheetId
        {
            get;
            set;
        }

        public int VehicleId
        {
            get;
            set;
        }

        public int ServiceTypeId
        {
            get;
            set;
        }

        public int StructureUnitId
        {
            get;
            set;
        }
        
        public string JobsheetNo
        {
            get;
            set;
        }

        /// <summary>
        /// JobsheetDate is a non-nullable DateTime, so an unset value is DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime JobsheetDate
        {
            get;
            set;
        }

        public int CarManagerId
        {
            get;
            set;
        }

        public int TechnicianId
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
        /// The display strings are filled apart from the ids and are not kept in step with them.
        /// </summary>
        public string VehicleNo
        {
            get;
            set;
        }

        public string MakeName
        {
            get;
            set;
        }

        public string MakeModelName
        {
            get;
            set;
        }

        /// <summary>
        /// VehicleAverage is a string, so any number it holds is text and is not parsed here.
        /// </summary>
        public string VehicleAverage
        {
            get;
            set;
        }

        public string TechnicianName
        {
            get;
            set;
        }

        public string CarManagerName
        {
            get;
            set;
        }

        public string ServiceTypeName
        {
            get;
            set;
        }

        public string StructureUnitName
        {
            get;
            set;
        }
    }

}
