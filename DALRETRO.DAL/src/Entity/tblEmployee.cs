/*
 * Employee record holding identity, contact, address, driving-licence and document fields. It
 * links to its department and employee type, and to two other employee objects. DepartmentId and
 * EmployeeTypeId are plain ints that match the keys of the tblDepartment and tblEmployeeType
 * references, and each of those classes keeps a collection of employees.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblEmployee
    {
        public int EmployeeId { get; set; }
        /// <summary>
        /// Non-nullable, so every employee carries a department id, and likewise an employee type
        /// id.
        /// </summary>
        public int DepartmentId { get; set; }
        public int EmployeeTypeId { get; set; }
        public string EmployeeCode { get; set; }
        public string RFID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public Nullable<System.DateTime> DateofBirth { get; set; }
        public string Address { get; set; }
        public Nullable<int> CountryId { get; set; }
        public Nullable<int> StateId { get; set; }
        public Nullable<int> CityId { get; set; }
        public string ZipCode { get; set; }
        public string PhoneNo { get; set; }
        public string MobileNo { get; set; }
        public string AlternateNo { get; set; }
        public string EmailId { get; set; }
        public string BloodGroup { get; set; }
        public bool IsActive { get; set; }
        public string EmergencyNo { get; set; }
        /// <summary>
        /// CanDrive is separate from the licence fields below. Those fields are all nullable or
        /// strings, so they may be empty whatever CanDrive holds.
        /// </summary>
        public bool CanDrive { get; set; }
        public Nullable<int> LicenceTypeId { get; set; }
        public string LicenceNo { get; set; }
        public Nullable<System.DateTime> LicenceIssueDate { get; set; }
        public Nullable<System.DateTime> LicenceExpiryDate { get; set; }
        public string LicenceIssuingAuthority { get; set; }
        public string LicenceDocuement { get; set; }
        /// <summary>
        /// Experience is a nullable decimal, so it allows fractions such as 2.5 or no value at all.
        /// </summary>
        public Nullable<decimal> Experience { get; set; }
        public string DriverPhoto { get; set; }
        public string AddressProof { get; set; }
        public string IdProof { get; set; }
        public string FamilyPhoto { get; set; }
        public int BranchId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    
        public virtual tblDepartment tblDepartment { get; set; }
        public virtual tblEmployeeType tblEmployeeType { get; set; }
        public virtual tblEmployee tblEmployee1 { get; set; }
        public virtual tblEmployee tblEmployee2 { get; set; }
    }
}
