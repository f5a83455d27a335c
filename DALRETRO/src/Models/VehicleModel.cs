/*
 * Describes a vehicle for entry forms and lists: lookup ids for make, model, fuel, vehicle type,
 * permit and colour, registration and plate text, seat and wheel counts, optional GPS, finance and
 * insurance details, rate amounts, engine and chassis text, and nullable audit fields. Validation
 * comes only from DataAnnotations attributes, and text limits pair a character pattern with
 * MaxLength. Any property without attributes is accepted as given, including all the rate amounts
 * and the finance and insurance date strings. MakeName and MakeModelName are plain strings held
 * beside the ids and are not validated.
 */
#region Using

using System;
using System.ComponentModel.DataAnnotations;

#endregion

namespace DALRETRO.Models
{
    public class VehicleModel
    {
        public int VehicleId { get; set; }
        [Required(ErrorMessage = "Please Select Make")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please select make")]
        public int MakeId { get; set; }
        [Required(ErrorMessage = "Please Select Make Model")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please select make model")]
        public int MakeModelId { get; set; }
        [Required(ErrorMessage = "Please Select Fuel Type")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please select fuel type")]
        public int FuelId { get; set; }
        [Required(ErrorMessage = "Please Select Vehicle Type")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please select vehicle type")]
        public int VehicleTypeId { get; set; }
        [Required(ErrorMessage = "Please Select Permit Type")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter permit type")]
        public int PermitId { get; set; }
        [Required(ErrorMessage = "Please Select Color")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please select color")]
        public int ColorId { get; set; }
        /// <summary>
        /// RegularExpressionAttribute requires the match to cover the whole value, so this pattern
        /// rejects any digit or symbol even without a leading caret: "Main Road" passes while "Road
        /// 2" fails.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Vehicle Registration Name")]
        [RegularExpression("[a-zA-Z ]*$", ErrorMessage = "Only Alphabets are allowed")]
        [MaxLength(100, ErrorMessage = "Max length 100 characters")]
        public string VehicleRegistrationName { get; set; }
        /// <summary>
        /// The Display name replaces the property name wherever labels read it, so the field
        /// appears as Plate No. Required rejects null, empty or whitespace-only text, so the value
        /// must be 1 to 10 letters, digits or spaces.
        /// </summary>
        [Display(Name = "Plate No")]
        [Required(ErrorMessage = "Please Enter Vehicle No")]
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        [MaxLength(10, ErrorMessage = "Max length 10 characters")]
        public string VehicleNo { get; set; }
        [Required(ErrorMessage = "Please Enter Sitting Capacity")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter sitting capacity")]
        public Nullable<short> SittingCapacity { get; set; }

        /// <summary>
        /// Null fails Required, and a value must then be one or two digits between 2 and 32. For
        /// example, 4 passes, 1 fails the range, 40 passes the pattern but fails the range, and -4
        /// fails the pattern.
        /// </summary>
        [Required(ErrorMessage = "Please Enter No of Wheels")]
        [RegularExpression(@"^([0-9]{1,2})$", ErrorMessage = "Please Enter valid wheel no")]
        [Range(2, 32, ErrorMessage = "Please Enter valid wheel no")]
        public Nullable<short> NoofWheels { get; set; }

        public bool IsAc { get; set; }

        public bool IsGPSTracker { get; set; }
        /// <summary>
        /// GPSDeviceIMEI is checked by pattern and length whether IsGPSTracker is true or false,
        /// because no attribute links the two. An empty value passes.
        /// </summary>
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string GPSDeviceIMEI { get; set; }

        public bool IsFinance { get; set; }
        /// <summary>
        /// FinanceBankName, like InsuranceCompanyName below, allows only letters and spaces up to
        /// 50 characters. It is not required when IsFinance is set, since no attribute depends on
        /// that flag.
        /// </summary>
        [RegularExpression("^[a-zA-Z ]*$$", ErrorMessage = "Only Alphabets allowed.")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string FinanceBankName { get; set; }

        public string FinanceFrom { get; set; }

        public string FinanceTo { get; set; }

        public Nullable<int> InsuranceTypeId { get; set; }
        [RegularExpression("^[a-zA-Z ]*$$", ErrorMessage = "Only Alphabets allowed.")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string InsuranceCompanyName { get; set; }

        public string InsuranceFrom { get; set; }

        public string InsuranceTo { get; set; }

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
        /// <summary>
        /// Letters, digits and spaces only, up to 30 characters; an empty value passes.
        /// </summary>
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        [MaxLength(30, ErrorMessage = "Max length 30 characters")]
        public string ChasisNo { get; set; }
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        [MaxLength(30, ErrorMessage = "Max length 30 characters")]
        public string EngineNo { get; set; }
        /// <summary>
        /// ServiceDetails and OtherDetails share the letters, digits and spaces rule, so
        /// punctuation such as a comma or full stop fails validation. Both are limited to 500
        /// characters.
        /// </summary>
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string ServiceDetails { get; set; }
        [RegularExpression("^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string OtherDetails { get; set; }

        public bool IsActive { get; set; }

        public int BranchId { get; set; }

        public Nullable<int> UserId { get; set; }

        public Nullable<System.DateTime> InsertedDateTime { get; set; }

        public Nullable<int> UpdateUserId { get; set; }

        public Nullable<System.DateTime> UpdateDateTime { get; set; }

        public string StatusClass { get; set; }

        public string MakeName { get; set; }

        public string MakeModelName { get; set; }
    }
}
