/*
 * Links a state name to a country through CountryId. CountryName is unvalidated text kept beside
 * it.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class StateModel
    {
        public int StateId { get; set; }
        [Required(ErrorMessage = "Please Select Country Name.")]
        public int CountryId { get; set; }
        /// <summary>
        /// The name must be letters and spaces only: "New South Wales" passes, and "Area 51" fails
        /// on the digits.
        /// </summary>
        [Required(ErrorMessage = "Please Enter State Name.")]
        [RegularExpression("^[a-zA-Z ]+$", ErrorMessage = "Only Charaters are allowed."), MaxLength(70, ErrorMessage = "Max length 70 characters")]
        public string StateName { get; set; }
        public string CountryName { get; set; }
    }
}
