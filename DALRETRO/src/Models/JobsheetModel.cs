/*
 * Holds a jobsheet header that ties a vehicle, service type, structure unit, car manager and
 * technician together under a jobsheet number and date, with branch and audit fields.
 * JobsheetProduct lines are keyed by jobsheet, jobsheet detail and product ids, and record
 * quantity, price, tax and amount.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class JobsheetModel
    {
        public int JobsheetId { get; set; }
        /// <summary>
        /// The selection ids are non-nullable ints, so Required can never fail on them and an
        /// unselected id stays 0. CarManagerId has no attribute at all.
        /// </summary>
        [Required(ErrorMessage = "Please Select Vehicle Name.")]
        public int VehicleId { get; set; }
        [Required(ErrorMessage = "Please Select Service Type Name.")]
        public int ServiceTypeId { get; set; }
        [Required(ErrorMessage = "Please Select Unit Name.")]
        public int StructureUnitId { get; set; }
        /// <summary>
        /// JobsheetNo and JobsheetDate are strings with no validation.
        /// </summary>
        public string JobsheetNo { get; set; }
        public string JobsheetDate { get; set; }
        public int CarManagerId { get; set; }
        [Required(ErrorMessage = "Please Select Technician Name.")]
        public int TechnicianId { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        //for others data
        public string lJobsheetDate { get; set; }
        public string VehicleNo { get; set; }
        public string TechnicianName { get; set; }
        public string CarManagerName { get; set; }
        public string ServiceTypeName { get; set; }
        public string StructureUnitName { get; set; }
        public string MakeName { get; set; }
        public string MakeModelName { get; set; }
        public string VehicleAverage { get; set; }
    }

    public class JobsheetProduct
    {
        public int JobsheetProductRequestId { get; set; }
        public int JobsheetDetailId { get; set; }
        public int JobsheetId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Price, tax and amount are nullable, and nothing in this class computes them from
        /// Quantity, so they hold whatever the caller sets.
        /// </summary>
        public decimal? ProductPrice { get; set; }
        public int? TaxId { get; set; }
        public decimal? TaxPrice { get; set; }
        public decimal? ProductAmount { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        public string ProductName { get; set; }
        public string TaxName { get; set; }
    }
}
