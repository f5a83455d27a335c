/*
 * Carries a supplier's code, company and contact names, phone numbers, email, and address with
 * country, state, city and zipcode, plus identity proof, photo, remark and audit fields. Most
 * contact fields are required, while the phone, alternate number, identity proof, photo and remark
 * are optional. The number fields must be all digits of a fixed length rather than free text.
 */
using DALRETRO.Core.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace DALRETRO.Models
{
    public class SupplierModel
    {
        public int SupplierId { get; set; }
        /// <summary>
        /// The code and company name allow only letters, digits and spaces across the whole value,
        /// so "North &amp; South" fails on the ampersand.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Supplier Code"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed."), MaxLength(10, ErrorMessage = "Max length 10 characters")]
        public string SupplierCode { get; set; }
        [Required(ErrorMessage = "Please Enter Company Name"), RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed."), MaxLength(100, ErrorMessage = "Max length 100 characters")]
        public string CompanyName { get; set; }
        [Required(ErrorMessage = "Please Enter Supplier Name"), RegularExpression(@".*\S+.*", ErrorMessage = "Please enter supplier name"), MaxLength(100, ErrorMessage = "Max length 100 characters")]
        public string SupplierName { get; set; }
        [Required(ErrorMessage = "Please Enter Booklet No"), RegularExpression(@".*\S+.*", ErrorMessage = "Please enter booklet no"), MaxLength(100, ErrorMessage = "Max length 100 characters")]
        public string ContactPersonName { get; set; }

        /// <summary>
        /// The phone number is optional, but when given it must be exactly 15 digits. Fourteen
        /// digits, embedded spaces or a leading plus all fail. The two mobile fields below use the
        /// same rule.
        /// </summary>
        [RegularExpression(@"^([0-9]{15})$", ErrorMessage = "Invalid Phone Number.")]
        public string PhoneNo { get; set; }

        [Required(ErrorMessage = "Please Enter Mobile No")]
        [RegularExpression(@"^([0-9]{15})$", ErrorMessage = "Invalid Mobile Number.")]
        public string MobileNo { get; set; }

        [RegularExpression(@"^([0-9]{15})$", ErrorMessage = "Invalid Alternate Mobile Number.")]
        public string AlternateNo { get; set; }
        /// <summary>
        /// Both the DataType hint and the EmailAddress check carry the same message; the format
        /// check itself is done by EmailAddress.
        /// </summary>
        [Required(ErrorMessage = "Please Enter EmailId")]
        [DataType(DataType.EmailAddress, ErrorMessage = "E-mail is not valid")]
        [EmailAddress(ErrorMessage = "E-mail is not valid")]
        public string EmailId { get; set; }
        [Required(ErrorMessage = "Please Enter Address"), RegularExpression(@".*\S+.*", ErrorMessage = "Please enter address"), MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Address { get; set; }
        /// <summary>
        /// Required rejects a null id. The pattern then sees the number's text, such as "12", which
        /// always contains a non-space character. State and city go through the same pair of
        /// checks.
        /// </summary>
        [Required(ErrorMessage = "Please Select Country Name"), RegularExpression(@".*\S+.*", ErrorMessage = "Please select country name")]
        public Nullable<int> CountryId { get; set; }
        [Required(ErrorMessage = "Please Select State Name"), RegularExpression(@".*\S+.*", ErrorMessage = "Please select state name")]
        public Nullable<int> StateId { get; set; }
        [Required(ErrorMessage = "Please Select City Name"), RegularExpression(@".*\S+.*", ErrorMessage = "Please select city name")]
        public Nullable<int> CityId { get; set; }
        /// <summary>
        /// The zipcode must be exactly six digits, so "123456" passes, while "12345" and "123 456"
        /// fail.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Zipcode")]
        [RegularExpression(@"^([0-9]{6})$", ErrorMessage = "Invalid Zipcode Number."), MaxLength(6, ErrorMessage = "Max length 6 characters")]
        public string Zipcode { get; set; }

        /// <summary>
        /// Identity proof, photo and remark are plain strings with no checks applied here.
        /// </summary>
        public string IdentityProof { get; set; }
        public string SupplierPhoto { get; set; }
        public string Remark { get; set; }

        //Auto 
        public bool IsActive { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
        public string StatusClass { get; set; }
    }
}
