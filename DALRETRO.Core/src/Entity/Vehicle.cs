/*
 * Holds a vehicle record. It has the ids of its make, model, fuel, type, permit and color, and its
 * registration name and number. It also has capacity and feature flags, finance and insurance
 * periods, rates, chassis and engine numbers, notes, branch and audit fields, plus the make and
 * model names.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Vehicle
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
        /// SittingCapacity and NoofWheels are nullable shorts, so either may be unknown.
        /// </summary>
        public Nullable<short> SittingCapacity { get; set; }
        public Nullable<short> NoofWheels { get; set; }
        public bool IsAc { get; set; }
        public bool IsGPSTracker { get; set; }
        /// <summary>
        /// The IMEI string is set apart from IsGPSTracker. In the same way, FinanceBankName is set
        /// apart from IsFinance, and nothing here ties them together.
        /// </summary>
        public string GPSDeviceIMEI { get; set; }
        public bool IsFinance { get; set; }
        public string FinanceBankName { get; set; }
        /// <summary>
        /// Finance and insurance periods are nullable From and To pairs, and this class does not
        /// check their order.
        /// </summary>
        public Nullable<System.DateTime> FinanceFrom { get; set; }
        public Nullable<System.DateTime> FinanceTo { get; set; }
        public Nullable<int> InsuranceTypeId { get; set; }
        public string InsuranceCompanyName { get; set; }
        public Nullable<System.DateTime> InsuranceFrom { get; set; }
        public Nullable<System.DateTime> InsuranceTo { get; set; }
        public Nullable<decimal> InsuranceAmount { get; set; }
        /// <summary>
        /// VehicleAverage and RentPerKM are doubles, while RentPerDay and the rate fields after it
        /// are nullable decimals.
        /// </summary>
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
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        /// <summary>
        /// MakeName and MakeModelName sit next to MakeId and MakeModelId, but nothing here keeps
        /// them matched.
        /// </summary>
        public string MakeName { get; set; }
        public string MakeModelName { get; set; }
    }
}
