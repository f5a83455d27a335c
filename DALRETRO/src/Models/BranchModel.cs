/*
 * Describes a branch: its name, address, country, state, city and zipcode, plus an active flag,
 * audit fields and the country, state and city names used for display. Data-annotation attributes
 * guard each input field for presence, allowed characters and length.
 */
using System;
using System.Web;

namespace DALRETRO.Models
{
    using System.ComponentModel.DataAnnotations;

    public class BranchModel
    {
        public int BranchId { get; set; }

		/// <summary>
		/// RegularExpressionAttribute accepts a value only when the match covers the whole value,
		/// so this allows only letters and spaces. "North Side" passes and "Branch 2" fails.
		/// </summary>
		[Required(ErrorMessage = "Please Enter Branch Name")]
		[RegularExpression("[a-zA-Z ]*$", ErrorMessage = "Only Alphabets are allowed")]
		[MaxLength(50, ErrorMessage="Max length 50 characters")]
        public string BranchName { get; set; }

        [Required(ErrorMessage = "Please Enter Branch Address")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter branch address")]
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Address { get; set; }

		[Required(ErrorMessage = "Please Select Country Name")]
		[RegularExpression(@".*\S+.*", ErrorMessage = "Please select country name")]
        public int? CountryId { get; set; }

		[Required(ErrorMessage = "Please Select State Name")]
		[RegularExpression(@".*\S+.*", ErrorMessage = "Please select state name")]
        public int? StateId { get; set; }

		[Required(ErrorMessage = "Please Select City Name")]
		[RegularExpression(@".*\S+.*", ErrorMessage = "Please select city name")]
        public int? CityId { get; set; }

		/// <summary>
		/// The value must be exactly six digits: "123456" passes, while "12345" and "12 456" fail.
		/// MaxLength 6 repeats the length limit.
		/// </summary>
		[Required(ErrorMessage = "Please Enter Zipcode")]
        [RegularExpression("^([0-9]{6})$", ErrorMessage = "Invalid Zipcode Number.")]
		[MaxLength(6, ErrorMessage="Max length 6 characters")]
        public string Zipcode { get; set; }

        public bool IsActive { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string CountryName { get; set; }
        public string StateName { get; set; }
        public string CityName { get; set; }
        public string StatusClass { get; set; } 

    }
}
