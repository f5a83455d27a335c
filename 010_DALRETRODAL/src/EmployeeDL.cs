using DALRETRO.Core;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using System.Security.Cryptography;
using System.Text;
namespace DALRETRO.DAL
{
    public class EmployeeDL : IEmployee
    {
        private DALRETROEntities _dbContext;
        private bool disposed = false;
        private static string key = "PLACEHOLDERKEY16";
        public EmployeeDL()
        {
            _dbContext = new DALRETROEntities();
        }

        public bool AddEmployee(Employee _Employee)
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    tblEmployee tblEmployee = new tblEmployee();
                    tblEmployee.DepartmentId = _Employee.DepartmentId;
                    tblEmployee.EmployeeTypeId = _Employee.EmployeeTypeId;
                    tblEmployee.EmployeeCode = _Employee.EmployeeCode;
                    tblEmployee.RFID = _Employee.RFID;
                    tblEmployee.FirstName = _Employee.FirstName;
                    tblEmployee.MiddleName = _Employee.MiddleName;
                    tblEmployee.LastName = _Employee.LastName;
                    tblEmployee.Address = _Employee.Address;
                    tblEmployee.CountryId = _Employee.CountryId;
                    tblEmployee.StateId = _Employee.StateId;
                    tblEmployee.CityId = _Employee.CityId;
                    tblEmployee.ZipCode = _Employee.ZipCode;
                    tblEmployee.PhoneNo = _Employee.PhoneNo;
                    tblEmployee.MobileNo = _Employee.MobileNo;
                    tblEmployee.AlternateNo = _Employee.AlternateNo;
                    tblEmployee.EmergencyNo = _Employee.EmergencyNo;
                    tblEmployee.EmailId = _Employee.EmailId;
                    tblEmployee.DateofBirth = _Employee.DateofBirth;
                    tblEmployee.BloodGroup = _Employee.BloodGroup;
                    tblEmployee.LicenceTypeId = _Employee.LicenceTypeId;
                    tblEmployee.LicenceNo = _Employee.LicenceNo;
                    tblEmployee.LicenceIssueDate = _Employee.LicenceIssueDate;
                    tblEmployee.LicenceExpiryDate = _Employee.LicenceExpiryDate;
                    tblEmployee.LicenceIssuingAuthority = _Employee.LicenceIssuingAuthority;
                    tblEmployee.LicenceDocuement = _Employee.LicenceDocuement;
                    tblEmployee.CanDrive = _Employee.CanDrive;
                    tblEmployee.DriverPhoto = _Employee.DriverPhoto;
                    tblEmployee.FamilyPhoto = _Employee.FamilyPhoto;
                    tblEmployee.Experience = _Employee.Experience;
                    tblEmployee.AddressProof = _Employee.AddressProof;
                    tblEmployee.IdProof = _Employee.IdProof;
                    tblEmployee.IsActive = _Employee.IsActive;
                    tblEmployee.BranchId = _Employee.BranchId;
                    tblEmployee.UserId = _Employee.UserId;
                    tblEmployee.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, System.TimeZone.CurrentTimeZone.StandardName, "Central European Standard Time");
                    _dbContext.tblEmployees.Add(tblEmployee);
                    _dbContext.SaveChanges();

                    int EmployeeId = tblEmployee.EmployeeId;
                    tblUser tblUser = new tblUser();
                    tblUser.EmployeeId = EmployeeId;
                    tblUser.Username = _Employee.EmailId;
                    tblUser.Password = Encrypt(_Employee.MobileNo);
                    tblUser.RoleId = _Employee.RoleId;
                    tblUser.IsLoginActive = true;
                    tblUser.IsActive = _Employee.IsActive;
                    tblUser.BranchId = _Employee.BranchId;
                    tblUser.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, System.TimeZone.CurrentTimeZone.StandardName, "Central European Standard Time");
                    _dbContext.tblUsers.Add(tblUser);
                    _dbContext.SaveChanges();

                    scope.Complete();
                    return true;
                }

            }
            catch
            {
                return false;
            }
        }

        public bool UpdateEmployee(Employee _Employee)
        {
            try
            {
                tblEmployee tblEmployee = _dbContext.tblEmployees.Find(_Employee.EmployeeId);
                tblEmployee.UserId = _Employee.UserId;
                tblEmployee.DepartmentId = _Employee.DepartmentId;
                tblEmployee.EmployeeTypeId = _Employee.EmployeeTypeId;
                tblEmployee.EmployeeCode = _Employee.EmployeeCode;
                tblEmployee.RFID = _Employee.RFID;
                tblEmployee.FirstName = _Employee.FirstName;
                tblEmployee.MiddleName = _Employee.MiddleName;
                tblEmployee.LastName = _Employee.LastName;
                tblEmployee.Address = _Employee.Address;
                tblEmployee.CountryId = _Employee.CountryId;
                tblEmployee.StateId = _Employee.StateId;
                tblEmployee.CityId = _Employee.CityId;
                tblEmployee.ZipCode = _Employee.ZipCode;
                tblEmployee.PhoneNo = _Employee.PhoneNo;
                tblEmployee.MobileNo = _Employee.MobileNo;
                tblEmployee.AlternateNo = _Employee.AlternateNo;
                tblEmployee.EmergencyNo = _Employee.EmergencyNo;
                tblEmployee.EmailId = _Employee.EmailId;
                tblEmployee.DateofBirth = _Employee.DateofBirth;
                tblEmployee.BloodGroup = _Employee.BloodGroup;
                tblEmployee.LicenceTypeId = _Employee.LicenceTypeId;
                tblEmployee.LicenceNo = _Employee.LicenceNo;
                tblEmployee.LicenceIssueDate = _Employee.LicenceIssueDate;
                tblEmployee.LicenceExpiryDate = _Employee.LicenceExpiryDate;
                tblEmployee.LicenceIssuingAuthority = _Employee.LicenceIssuingAuthority;
                tblEmployee.LicenceDocuement = _Employee.LicenceDocuement;
                tblEmployee.DriverPhoto = _Employee.DriverPhoto;
                tblEmployee.FamilyPhoto = _Employee.FamilyPhoto;
                tblEmployee.Experience = _Employee.Experience;
                tblEmployee.AddressProof = _Employee.AddressProof;
                tblEmployee.IdProof = _Employee.IdProof;
                tblEmployee.IsActive = _Employee.IsActive;
                tblEmployee.CanDrive = _Employee.CanDrive;
                tblEmployee.BranchId = _Employee.BranchId;
                tblEmployee.UpdateUserId = _Employee.UpdateUserId;
                tblEmployee.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, System.TimeZone.CurrentTimeZone.StandardName, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }       
        public bool UpdateProfile(Employee _Employee)
        {
            try
            {
                tblEmployee tblEmployee = _dbContext.tblEmployees.Find(_Employee.EmployeeId);
                tblEmployee.FirstName = _Employee.FirstName;
                tblEmployee.MiddleName = _Employee.MiddleName;
                tblEmployee.LastName = _Employee.LastName;
                tblEmployee.Address = _Employee.Address;
                tblEmployee.CountryId = _Employee.CountryId;
                tblEmployee.StateId = _Employee.StateId;
                tblEmployee.CityId = _Employee.CityId;
                tblEmployee.ZipCode = _Employee.ZipCode;
                tblEmployee.PhoneNo = _Employee.PhoneNo;
                tblEmployee.MobileNo = _Employee.MobileNo;
                tblEmployee.AlternateNo = _Employee.AlternateNo;
                tblEmployee.EmergencyNo = _Employee.EmergencyNo;
                tblEmployee.EmailId = _Employee.EmailId;
                tblEmployee.DateofBirth = _Employee.DateofBirth;
                tblEmployee.BloodGroup = _Employee.BloodGroup;
                tblEmployee.UpdateUserId = _Employee.UpdateUserId;
                tblEmployee.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, System.TimeZone.CurrentTimeZone.StandardName, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Employee GetEmployee(int EmployeeId)
        {
            tblUser user = _dbContext.tblUsers.Where(s => s.EmployeeId == EmployeeId).SingleOrDefault();
            return _dbContext.tblEmployees.Where(s => s.EmployeeId == EmployeeId).Select(s => new Employee()
            {
                EmployeeId = s.EmployeeId,
                RoleId = user.RoleId,
                DepartmentId = s.DepartmentId,
                EmployeeTypeId = s.EmployeeTypeId,
                EmployeeCode = s.EmployeeCode,
                RFID = s.RFID,
                FirstName = s.FirstName,
                MiddleName = s.MiddleName,
                LastName = s.LastName,
                Address = s.Address,
                CountryId = s.CountryId,
                StateId = s.StateId,
                CityId = s.CityId,
                ZipCode = s.ZipCode,
                PhoneNo = s.PhoneNo,
                MobileNo = s.MobileNo,
                AlternateNo = s.AlternateNo,
                EmergencyNo = s.EmergencyNo,
                EmailId = s.EmailId,
                DateofBirth = s.DateofBirth,
                BloodGroup = s.BloodGroup,
                LicenceTypeId = s.LicenceTypeId,
                LicenceNo = s.LicenceNo,
                LicenceIssueDate = s.LicenceIssueDate,
                LicenceExpiryDate = s.LicenceExpiryDate,
                LicenceIssuingAuthority = s.LicenceIssuingAuthority,
                LicenceDocuement = s.LicenceDocuement,
                DriverPhoto = s.DriverPhoto,
                FamilyPhoto = s.FamilyPhoto,
                Experience = s.Experience,
                AddressProof = s.AddressProof,
                IdProof = s.IdProof,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).FirstOrDefault();


        }

        public bool IsUniqueEmployee(string MobileNo, int EmployeeId)
        {
            var count = 0;
            if (EmployeeId == 0)
            {
                count = _dbContext.tblEmployees.Where(s => s.MobileNo.Trim().ToLower() == MobileNo.Trim().ToLower()).Count();
                if (count == 0)
                    return true;
            }
            else
            {
                count = _dbContext.tblEmployees.Where(s => s.EmployeeId != EmployeeId && s.MobileNo.Trim().ToLower() == MobileNo.Trim().ToLower()).Count();
                if (count == 0)
                    return true;
            }

            return false;
        }

        public bool DeleteEmployee(int EmployeeId)
        {
            try
            {
                var EmployeeUser = _dbContext.tblUsers.Where(s => s.EmployeeId == EmployeeId).SingleOrDefault();
                _dbContext.tblUsers.Remove(EmployeeUser);
                _dbContext.SaveChanges();

                var Employee = _dbContext.tblEmployees.Find(EmployeeId);
                _dbContext.tblEmployees.Remove(Employee);
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public DataTable EmployeeList_Download(int BranchId)
        {
            try
            {
                var list = new EmployeeList();

                list.EmployeeLists = _dbContext.tblEmployees.Where(s => s.BranchId == BranchId).Select(s => new Employee()
                {
                    DepartmentId = s.DepartmentId,
                    EmployeeTypeId = s.EmployeeTypeId,
                    EmployeeCode = s.EmployeeCode,
                    RFID = s.RFID,
                    FirstName = s.FirstName,
                    MiddleName = s.MiddleName,
                    LastName = s.LastName,
                    Address = s.Address,
                    CountryId = s.CountryId,
                    StateId = s.StateId,
                    CityId = s.CityId,
                    ZipCode = s.ZipCode,
                    PhoneNo = s.PhoneNo,
                    MobileNo = s.MobileNo,
                    AlternateNo = s.AlternateNo,
                    EmergencyNo = s.EmergencyNo,
                    EmailId = s.EmailId,
                    DateofBirth = s.DateofBirth,
                    BloodGroup = s.BloodGroup,
                    LicenceTypeId = s.LicenceTypeId,
                    LicenceNo = s.LicenceNo,
                    LicenceIssueDate = s.LicenceIssueDate,
                    LicenceExpiryDate = s.LicenceExpiryDate,
                    LicenceIssuingAuthority = s.LicenceIssuingAuthority,
                    LicenceDocuement = s.LicenceDocuement,
                    DriverPhoto = s.DriverPhoto,
                    FamilyPhoto = s.FamilyPhoto,
                    Experience = s.Experience,
                    AddressProof = s.AddressProof,
                    IdProof = s.IdProof,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                }).OrderBy(s => s.FirstName).ToList();

                string json = JsonConvert.SerializeObject(list.EmployeeLists);

                //Convert Json to Datatable
                var dt = JsonConvert.DeserializeObject<System.Data.DataTable>(json);
                return dt;
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                return null;
            }
        }

        public IEnumerable<Employee> FillEmployeeList()
        {
            var EmployeeList = _dbContext.tblEmployees.Where(s => s.IsActive == true).Select(s => new Employee()
            {
                FirstName = s.FirstName +" "+s.LastName+ " ("+s.EmployeeCode+")",
                EmployeeId = s.EmployeeId,
            }).ToList();
            return EmployeeList;
        }

        public IList<BloodGroup> BloodGroupList()
        {
            List<BloodGroup> bloodGroupLists = new List<BloodGroup>() {
                new BloodGroup(){BloodGroupName ="A+"},
                new BloodGroup(){BloodGroupName ="A-"},
                new BloodGroup(){BloodGroupName ="B+"},
                new BloodGroup(){BloodGroupName ="B-"},
                new BloodGroup(){BloodGroupName ="AB+"},
                new BloodGroup(){BloodGroupName ="AB-"},
                new BloodGroup(){BloodGroupName ="O+"},
                new BloodGroup(){BloodGroupName ="O-"},
            };
            return bloodGroupLists;
        }
        public static string Encrypt(string password)
        {
            byte[] data = UTF8Encoding.UTF8.GetBytes(password);
            using (var tripDes = new TripleDESCryptoServiceProvider())
            {
                tripDes.Key = UTF8Encoding.UTF8.GetBytes(key);
                tripDes.Mode = CipherMode.ECB;
                tripDes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = tripDes.CreateEncryptor())
                {
                    byte[] results = transform.TransformFinalBlock(data, 0, data.Length);
                    tripDes.Clear();
                    return Convert.ToBase64String(results, 0, results.Length);
                }
            }
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();
                }
            }
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
