/*
 * Carries a company's registration, contact, address, tax and audit data, checked by
 * data-annotation attributes when it is bound from a form. Most required text fields pair Required
 * with a pattern that needs at least one non-space character. Address2, Address3, PhoneNo,
 * AlternateMobileNo, FaxNo, EmailId and URL carry no checks. Country, state and city are held as
 * nullable ids.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class CompanyModel
    {
        public int CompanyId { get; set; }

        [Required(ErrorMessage = "Please Enter Registration No")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter registration no")]
        public string RegistrationNo { get; set; }

        [Required(ErrorMessage = "Please Enter Company Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter company name")]
        public string CompanyName { get; set; }

        [Required(ErrorMessage = "Please Enter Contact Person")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter contact person")]
        public string ContactPerson { get; set; }

        [Required(ErrorMessage = "Please Enter Address")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter address")]
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }

        /// <summary>
        /// Required fails only when no id is selected (null). The pattern is tested against the
        /// number's text, such as "12", which always contains a non-space digit, so it never
        /// rejects a value.
        /// </summary>
        [Required(ErrorMessage = "Please Select Country Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter country name")]
        public int? CountryId { get; set; }

        [Required(ErrorMessage = "Please Select State Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter state name")]
        public int? StateId { get; set; }

        [Required(ErrorMessage = "Please Select City Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter city name")]
        public int? CityId { get; set; }

        /// <summary>
        /// Zipcode is text, so "   " fails Required and "AB 12" passes; no digit or length rule
        /// applies.
        /// </summary>
        [Required(ErrorMessage = "Please Select Zipcode")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter zipcode")]
        public string Zipcode { get; set; }
        public string PhoneNo { get; set; }

        [Required(ErrorMessage = "Please Select Mobile No")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter mobile no")]
        public string MobileNo { get; set; }
        public string AlternateMobileNo { get; set; }
        public string FaxNo { get; set; }
        public string EmailId { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// GST and PAN numbers need only one non-space character; their format is not checked here.
        /// </summary>
        [Required(ErrorMessage = "Please Enter GST No")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter gst no")]
        public string GSTNo { get; set; }

        [Required(ErrorMessage = "Please Select PAN No")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please enter pan no")]
        public string PANNo { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
    }
}
