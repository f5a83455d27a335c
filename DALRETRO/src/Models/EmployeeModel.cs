/*
 * Holds an employee's job assignment, identity, contact, licence and document data plus audit
 * fields, checked by data-annotation attributes on binding. Department, type and role are
 * non-nullable ids, while country, state and city are nullable. Dates such as DateofBirth and the
 * licence dates are kept as strings with no format check. The licence and document fields carry no
 * attributes. DepartmentName, EmployeeTypeName and StatusClass are text fields that sit beside the
 * stored ids.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DALRETRO.Models
{
    public class EmployeeModel
    {
        public int EmployeeId { get; set; }

        /// <summary>
        /// DepartmentId is a non-nullable int, so it is never null and Required cannot fail on it.
        /// An unset value is 0, and the pattern passes because "0" has a non-space character. The
        /// same holds for EmployeeTypeId and RoleId.
        /// </summary>
        [Required(ErrorMessage = "Please Select Department")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select Department")]
        public int DepartmentId { get; set; }
        [Required(ErrorMessage = "Please Select Employee Type")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select Employee Type")]
        public int EmployeeTypeId { get; set; }
        [Required(ErrorMessage = "Please Select Employee Role")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select Employee Role")]
        public int RoleId { get; set; }
        /// <summary>
        /// EmployeeCode is optional: null or empty passes both checks. Any other value must be up
        /// to 10 letters, digits or spaces, such as "EMP 042".
        /// </summary>
        [MaxLength(10, ErrorMessage = "Max length 10 characters")]
        [RegularExpression(@"^[a-zA-Z0-9 ]*$", ErrorMessage = "Only Alphabets and Numbers allowed.")]
        public string EmployeeCode { get; set; }
        /// <summary>
        /// RFID must be non-blank and at most 15 characters, with no rule on which characters it
        /// holds.
        /// </summary>
        [Required(ErrorMessage = "Please Enter RFID")]
        [MaxLength(15, ErrorMessage = "Max length 15 characters")]
        public string RFID { get; set; }
        [Required(ErrorMessage = "Please Enter First Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select First Name")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string FirstName { get; set; }
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string MiddleName { get; set; }
        [Required(ErrorMessage = "Please Enter Last Name")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter Last Name")]
        [MaxLength(50, ErrorMessage = "Max length 50 characters")]
        public string LastName { get; set; }
        public string DateofBirth { get; set; }
        [Required(ErrorMessage = "Please Enter Address")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Enter Address")]
        [MaxLength(500, ErrorMessage = "Max length 500 characters")]
        public string Address { get; set; }
        [Required(ErrorMessage = "Please Select Country")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select Country")]
        public int? CountryId { get; set; }
        [Required(ErrorMessage = "Please Select State")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select State")]
        public int? StateId { get; set; }
        [Required(ErrorMessage = "Please Select City")]
        [RegularExpression(@".*\S+.*", ErrorMessage = "Please Select City")]
        public int? CityId { get; set; }
        /// <summary>
        /// ZipCode is optional, but a non-empty value must be exactly six digits, so "40001" fails
        /// and "400001" passes.
        /// </summary>
        [MaxLength(6, ErrorMessage = "Max length 6 characters")]
        [RegularExpression(@"^([0-9]{6})$", ErrorMessage = "Invalid Mobile Number.")]
        public string ZipCode { get; set; }
        /// <summary>
        /// PhoneNo and AlternateNo must be exactly 10 digits when given. The pattern, not the
        /// 15-character limit, is what rejects longer input such as "012345678901".
        /// </summary>
        [MaxLength(15, ErrorMessage = "Max length 15 characters")]
        [RegularExpression(@"^([0-9]{10})$", ErrorMessage = "Invalid Mobile Number.")]
        public string PhoneNo { get; set; }
        /// <summary>
        /// MobileNo is required and must be exactly 10 digits, so "98765 43210" fails on the space.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Mobile No")]
        [MaxLength(15, ErrorMessage = "Max length 15 characters")]
        [RegularExpression(@"^([0-9]{10})$", ErrorMessage = "Invalid Mobile Number.")]
        public string MobileNo { get; set; }
        [MaxLength(15, ErrorMessage = "Max length 15 characters")]
        [RegularExpression(@"^([0-9]{10})$", ErrorMessage = "Invalid Alternate Mobile Number.")]
        public string AlternateNo { get; set; }
        /// <summary>
        /// DataType only tags the field as an e-mail address for display. EmailAddress does the
        /// format check, and MaxLength caps the value at 100 characters.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Email Id")]
        [MaxLength(100, ErrorMessage = "Max length 100 characters")]
        [DataType(DataType.EmailAddress, ErrorMessage = "E-mail is not valid")]
        [EmailAddress(ErrorMessage = "E-mail is not valid")]
        public string EmailId { get; set; }
        public string BloodGroup { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// EmergencyNo is required and follows the same 10-digit rule as MobileNo.
        /// </summary>
        [Required(ErrorMessage = "Please Enter Emergency No")]
        [RegularExpression(@"^([0-9]{10})$", ErrorMessage = "Invalid Emergency Number.")]
        public string EmergencyNo { get; set; }
        public int? LicenceTypeId { get; set; }
        public string LicenceNo { get; set; }
        public string LicenceIssueDate { get; set; }
        public string LicenceExpiryDate { get; set; }
        public bool CanDrive { get; set; }
        public string LicenceIssuingAuthority { get; set; }
        public string LicenceDocuement { get; set; }
        public decimal? Experience { get; set; }
        public string DriverPhoto { get; set; }
        public string AddressProof { get; set; }
        public string IdProof { get; set; }
        public string FamilyPhoto { get; set; }
        public int BranchId { get; set; }
        public int? UserId { get; set; }
        public DateTime? InsertedDateTime { get; set; }
        public int? UpdateUserId { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        // for all list
        public string DepartmentName { get; set; }
        public string EmployeeTypeName { get; set; }
        public string StatusClass { get; set; }
    }
}
