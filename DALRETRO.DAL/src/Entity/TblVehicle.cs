/*
 * Carries one vehicle record as settable properties: its identifying numbers, capacity, GPS
 * tracker, finance and insurance periods, rental rates, free-text details and audit fields. The
 * integer id properties pair with the virtual objects at the end, which hold the related make,
 * model, fuel, type and permit. ColorId and InsuranceTypeId have no such object here.
 */
using System;

namespace DALRETRO.DAL.Entity
{
    public partial class tblVehicle
    {
        public int VehicleId { get; set; }
        public int MakeId { get; set; }
        public int MakeModelId { get; set; }
        public int FuelId { get; set; }
        public int VehicleTypeId { get; set; }
        public int PermitId { get; set; }
        public int ColorId { get; set; }
        public string VehicleRegistrationName { get; set; }
        public string VehicleNo { get; set; }
        /// <summary>
        /// Nullable, so capacity and wheel count can stay unset instead of reading as zero.
        /// </summary>
        public Nullable<short> SittingCapacity { get; set; }
        public Nullable<short> NoofWheels { get; set; }
        public bool IsAc { get; set; }
        public bool IsGPSTracker { get; set; }
        public string GPSDeviceIMEI { get; set; }
        /// <summary>
        /// Nothing here links IsFinance to the bank name or finance dates, so those may be null
        /// even when it is true.
        /// </summary>
        public bool IsFinance { get; set; }
        public string FinanceBankName { get; set; }
        public Nullable<DateTime> FinanceFrom { get; set; }
        public Nullable<DateTime> FinanceTo { get; set; }
        public Nullable<int> InsuranceTypeId { get; set; }
        public string InsuranceCompanyName { get; set; }
        public Nullable<DateTime> InsuranceFrom { get; set; }
        public Nullable<DateTime> InsuranceTo { get; set; }

        /// <summary>
        /// Money values are decimal, but VehicleAverage and RentPerKM are double. Arithmetic that
        /// mixes them with the decimal rates needs an explicit cast.
        /// </summary>
        public Nullable<decimal> InsuranceAmount { get; set; }
        public Nullable<double> VehicleAverage { get; set; }
        public Nullable<double> RentPerKM { get; set; }
        public Nullable<decimal> RentPerDay { get; set; }
        public Nullable<decimal> MinimumFare { get; set; }
        public Nullable<decimal> WithAC { get; set; }
        public Nullable<decimal> WithoutAC { get; set; }
        public Nullable<decimal> WithFuel { get; set; }
        public Nullable<decimal> WithoutFuel { get; set; }
        public Nullable<decimal> PerMonth { get; set; }

        public string ChasisNo { get; set; }
        public string EngineNo { get; set; }
        public string ServiceDetails { get; set; }
        public string OtherDetails { get; set; }



        /// <summary>
        /// BranchId is required, while the user ids and timestamps are nullable, so a record can
        /// exist without audit details.
        /// </summary>
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<DateTime> UpdateDateTime { get; set; }

        /// <summary>
        /// Each of these objects matches an id property above, such as tblMakeModel with
        /// MakeModelId.
        /// </summary>
        public virtual tblMakeModel tblMakeModel { get; set; }
        public virtual tblPermit tblPermit { get; set; }
        public virtual tblVehicleType tblVehicleType { get; set; }
        public virtual tblFuel tblFuel { get; set; }
        public virtual tblMake tblMake { get; set; }
    }
}
