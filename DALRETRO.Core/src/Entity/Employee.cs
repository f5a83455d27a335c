/*
 * Holds one employee record. It carries department, type and branch ids, code, RFID, name parts,
 * birth date, address and location ids, contact numbers, email and blood group. It also carries
 * driving details with licence fields, document strings, audit fields, a role id, and department,
 * type and branch names for display. A small BloodGroup type holds one name, and both types are
 * plain data with no logic.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Employee
    {
        public int EmployeeId
        {
            get;
            set;
        }
        public int DepartmentId
        {
            get;
            set;
        }
        public int EmployeeTypeId
        {
            get;
            set;
        }
        public string EmployeeCode
        {
            get;
            set;
        }
        public string RFID
        {
            get;
            set;
        }
        /// <summary>
        /// FirstName, MiddleName and LastName are separate; nothing builds a full name here, so
        /// callers join them.
        /// </summary>
        public string FirstName
        {
            get;
            set;
        }
        public string MiddleName
        {
            get;
            set;
        }
        public string LastName
        {
            get;
            set;
        }
        /// <summary>
        /// DateofBirth is nullable, so null means the date was not given.
        /// </summary>
        public DateTime? DateofBirth
        {
            get;
            set;
        }
        public string Address
        {
            get;
            set;
        }
        public int? CountryId
        {
            get;
            set;
        }
        public int? StateId
        {
            get;
            set;
        }
        public int? CityId
        {
            get;
            set;
        }
        public string ZipCode
        {
            get;
            set;
        }
        public string PhoneNo
        {
            get;
            set;
        }
        public string MobileNo
        {
            get;
            set;
        }
        public string AlternateNo
        {
            get;
            set;
        }
        public string EmailId
        {
            get;
            set;
        }
        /// <summary>
        /// This BloodGroup is a string property, not the BloodGroup class below; the two are
        /// unrelated in code.
        /// </summary>
        public string BloodGroup
        {
            get;
            set;
        }
        public bool IsActive
        {
            get;
            set;
        }
        public string EmergencyNo
        {
            get;
            set;
        }
        /// <summary>
        /// CanDrive is a flag separate from the licence fields. Nothing requires licence values
        /// when it is true or clears them when it is false.
        /// </summary>
        public bool CanDrive
        {
            get;
            set;
        }
        /// <summary>
        /// LicenceTypeId is nullable, and so are the issue and expiry dates; no order between the
        /// two dates is checked.
        /// </summary>
        public int? LicenceTypeId
        {
            get;
            set;
        }
        public string LicenceNo
        {
            get;
            set;
        }
        public DateTime? LicenceIssueDate
        {
            get;
            set;
        }
        public DateTime? LicenceExpiryDate
        {
            get;
            set;
        }
        public string LicenceIssuingAuthority
        {
            get;
            set;
        }
        /// <summary>
        /// LicenceDocuement, DriverPhoto, AddressProof, IdProof and FamilyPhoto are plain strings,
        /// and the class does not fix what form their values take.
        /// </summary>
        public string LicenceDocuement
        {
            get;
            set;
        }
        /// <summary>
        /// Experience is a nullable decimal, so fractional values are allowed and null means not
        /// given.
        /// </summary>
        public decimal? Experience
        {
            get;
            set;
        }
        public string DriverPhoto
        {
            get;
            set;
        }
        public string AddressProof
        {
            get;
            set;
        }
        public string IdProof
        {
            get;
            set;
        }
        public string FamilyPhoto
        {
            get;
            set;
        }
        public int BranchId
        {
            get;
            set;
        }
        public int? UserId
        {
            get;
            set;
        }
        public DateTime? InsertedDateTime
        {
            get;
            set;
        }
        public int? UpdateUserId
        {
            get;
            set;
        }
        public DateTime? UpdateDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// RoleId is a non-nullable int that reads 0 when unset.
        /// </summary>
        public int RoleId
        {
            get;
            set;
        }



        /// <summary>
        /// DepartmentName, EmployeeTypeName and BranchName are filled apart from their ids and are
        /// not kept in step with them.
        /// </summary>
        public string DepartmentName
        {
            get;
            set;
        }

        public string EmployeeTypeName
        {
            get;
            set;
        }

        public string BranchName
        {
            get;
            set;
        }

       
    }

    /// <summary>
    /// Holds one blood group name, null until set, with no link in code to Employee.BloodGroup.
    /// </summary>
    public class BloodGroup
    {
        public string BloodGroupName
        {
            get;
            set;
        }
    }

}
