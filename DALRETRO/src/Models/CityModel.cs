/*
 * Describes a city within a state, with an active flag, branch and audit fields, plus country and
 * state names for display. Data annotations check the state choice and the city name.
 */
using System;
using System.Web;

namespace DALRETRO.Models
{
    using System.ComponentModel.DataAnnotations;

    public class CityModel
    {
        public int CityId { get; set; }

		[Required(ErrorMessage = "Please Select State Name.")]
		public int StateId { get; set; }

		/// <summary>
		/// The city name may hold only letters and spaces, so "New Town" passes and "Town-2" fails.
		/// </summary>
		[Required(ErrorMessage = "Please Enter City Name.")]
		[RegularExpression("[a-zA-Z ]*$", ErrorMessage = "Only characters are allowed")]
		[MaxLength(70, ErrorMessage="Max length 50 characters")]
        public string CityName { get; set; }

        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? LastUpdateDateTime { get; set; }
        public string CountryName { get; set; }
        public string StateName { get; set; }
    }
}
