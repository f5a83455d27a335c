/*
 * Stores and reads employee records through one Entity Framework context that each instance
 * creates and holds until Dispose. Adding an employee also creates its login row in the same
 * transaction, with the email as user name and the encrypted mobile number as password, and
 * deleting removes both rows the same way. Lookups join employees to their departments, employee
 * types, branches and logins, and the fill methods return short lists whose FirstName carries a
 * ready-made display text. The write methods return false instead of throwing, while most reads
 * let exceptions reach the caller.
 */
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
    /// <summary>
    /// Entities loaded by one method stay tracked by the shared context, so later calls on the same
    /// instance may see them until Dispose is called.
    /// </summary>
    public class EmployeeDL : IEmployee
    {
        /// <summary>
        /// Created in the constructor and used by every method. SaveChanges writes every change the
        /// context tracks, not only the changes made by the calling method.
        /// </summary>
        private DALRETROEntities _dbContext;
        /// <summary>
        /// Set by Dispose(bool) so a second Dispose call does not dispose the context again.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Encrypt uses the UTF-8 bytes of this text as the TripleDES key. Changing it changes the
        /// ciphertext of every password, so passwords stored before the change would no longer
        /// match newly encrypted ones.
        /// </summary>
        private static string key = "PLACEHOLDERKEY16";
        public EmployeeDL()
        {
            _dbContext = new DALRETROEntities();
        }

        /// <summary>
        /// Inserts the employee row first and the login row second, because the login needs the
        /// EmployeeId that the first save produces. Returns true only when both rows are committed.
        /// </summary>
        public bool AddEmployee(Employee _Employee)
        {
            try
            {
                // Both SaveChanges calls run inside this scope. If anything throws before
                // Complete, disposing the scope rolls back the employee insert as well, so no
                // employee is left without a login.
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
                    // DateTime.Now is the server's local time. It is converted to the Windows zone
                    // "Central European Standard Time", so stored times do not depend on where the
                    // server runs.
                    tblEmployee.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                    _dbContext.tblEmployees.Add(tblEmployee);
                    // This first save writes the employee row and fills the store-generated
                    // EmployeeId on the entity, which is read just below.
                    _dbContext.SaveChanges();

                    int EmployeeId = tblEmployee.EmployeeId;
                    tblUser tblUser = new tblUser();
                    tblUser.EmployeeId = EmployeeId;
                    tblUser.Username = _Employee.EmailId;
                    // The initial password is the employee's mobile number passed through Encrypt,
                    // so a login check must encrypt the typed password the same way before
                    // comparing. A null MobileNo makes Encrypt throw, and the catch below then
                    // returns false.
                    tblUser.Password = Encrypt(_Employee.MobileNo);
                    tblUser.RoleId = _Employee.RoleId;
                    tblUser.IsLoginActive = true;
                    tblUser.IsActive = _Employee.IsActive;
                    tblUser.BranchId = _Employee.BranchId;
                    tblUser.InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                    _dbContext.tblUsers.Add(tblUser);
                    _dbContext.SaveChanges();

                    // Without Complete, disposing the scope rolls back both inserts even though
                    // both saves succeeded.
                    scope.Complete();
                    return true;
                }

            }
            catch
            {
                // Every exception is swallowed here, so callers learn only that the add failed,
                // not why.
                return false;
            }
        }

        /// <summary>
        /// Overwrites every editable employee column, including branch, active flag and licence
        /// data, from the passed object. Only the employee row changes: the login's role, user name
        /// and password stay as they were.
        /// </summary>
        public bool UpdateEmployee(Employee _Employee)
        {
            try
            {
                // Find returns the tracked entity, or null when no row has this id. In that case
                // the next line throws and the method returns false.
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
                // The same zone conversion as in AddEmployee, stored in the update columns rather
                // than in InsertedDateTime.
                tblEmployee.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }       
        /// <summary>
        /// A narrower update than UpdateEmployee that covers only personal and contact fields.
        /// Department, type, code, RFID, licence data, photos, branch and the active flag are left
        /// unchanged.
        /// </summary>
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
                tblEmployee.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when no employee has this id. RoleId is taken from the employee's login
        /// row, which is read first in a separate query.
        /// </summary>
        public Employee GetEmployee(int EmployeeId)
        {
            // SingleOrDefault throws InvalidOperationException when two login rows share this
            // EmployeeId. Nothing here catches it.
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

        /// <summary>
        /// Checks that no other employee has this mobile number, ignoring case and surrounding
        /// spaces. EmployeeId 0 means a new employee, so every row counts. For an existing
        /// employee, say id 7, that row is skipped, so re-saving its own number still returns true.
        /// </summary>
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
                // Excluding the employee's own row lets an edit keep an unchanged number without
                // being reported as a duplicate.
                count = _dbContext.tblEmployees.Where(s => s.EmployeeId != EmployeeId && s.MobileNo.Trim().ToLower() == MobileNo.Trim().ToLower()).Count();
                if (count == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the login row and then the employee row in one transaction, so either both
        /// disappear or neither does.
        /// </summary>
        public bool DeleteEmployee(int EmployeeId)
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    var EmployeeUser = _dbContext.tblUsers.Where(s => s.EmployeeId == EmployeeId).SingleOrDefault();
                    // When no login row exists, EmployeeUser is null and Remove throws. The catch
                    // then returns false and the scope rolls back, so the employee row is also
                    // kept.
                    _dbContext.tblUsers.Remove(EmployeeUser);
                    _dbContext.SaveChanges();

                    var Employee = _dbContext.tblEmployees.Find(EmployeeId);
                    _dbContext.tblEmployees.Remove(Employee);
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

        /// <summary>
        /// Builds a downloadable table of one branch's employees sorted by first name. Returns
        /// null, after writing the error message to the console, if anything fails.
        /// </summary>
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

                // The list is serialized to JSON and read back as a DataTable, so each Employee
                // property becomes a column and each employee a row. Newtonsoft.Json infers the
                // column types from the values it reads.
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
            // Unlike the branch-based fill methods, this one lists the active employees of every
            // branch, unsorted. FirstName holds the display text, for example FirstName "A",
            // LastName "B" and code "E7" give "A B (E7)".
            var EmployeeList = _dbContext.tblEmployees.Where(s => s.IsActive == true).Select(s => new Employee()
            {
                FirstName = s.FirstName +" "+s.LastName+ " ("+s.EmployeeCode+")",
                EmployeeId = s.EmployeeId,
            }).ToList();
            return EmployeeList;
        }

        /// <summary>
        /// Returns the employee with the names of the department, employee type and branch and the
        /// role of the login, or null when no employee has this id.
        /// </summary>
        public Employee EmployeeDetails(int EmployeeId)
        {
            // Each join is a left join through DefaultIfEmpty, so an employee missing a
            // department, type, branch or login row is still returned with null names. If the
            // employee has more than one login row, the joins produce one row per login and
            // FirstOrDefault keeps the first.
            return (from s in _dbContext.tblEmployees
                    join d in _dbContext.tblDepartments on s.DepartmentId equals d.DepartmentId into ds
                    from d in ds.DefaultIfEmpty()
                    join t in _dbContext.tblEmployeeTypes on s.EmployeeTypeId equals t.EmployeeTypeId into ts
                    from t in ts.DefaultIfEmpty()
                    join b in _dbContext.tblBranches on s.BranchId equals b.BranchId into bs
                    from b in bs.DefaultIfEmpty()
                    join u in _dbContext.tblUsers on s.EmployeeId equals u.EmployeeId into us
                    from u in us.DefaultIfEmpty()
                    where s.EmployeeId == EmployeeId
                    select new Employee()
                    {
                        // RoleId falls back to 0 when the left join finds no login row for the
                        // employee.
                        EmployeeId = s.EmployeeId,
                        RoleId = u == null ? 0 : u.RoleId,
                        DepartmentId = s.DepartmentId,
                        EmployeeTypeId = s.EmployeeTypeId,
                        EmployeeCode = s.EmployeeCode,
                        FirstName = s.FirstName,
                        MiddleName = s.MiddleName,
                        LastName = s.LastName,
                        Address = s.Address,
                        PhoneNo = s.PhoneNo,
                        MobileNo = s.MobileNo,
                        AlternateNo = s.AlternateNo,
                        EmergencyNo = s.EmergencyNo,
                        EmailId = s.EmailId,
                        CanDrive = s.CanDrive,
                        LicenceNo = s.LicenceNo,
                        LicenceExpiryDate = s.LicenceExpiryDate,
                        DriverPhoto = s.DriverPhoto,
                        IsActive = s.IsActive,
                        BranchId = s.BranchId,
                        DepartmentName = d.DepartmentName,
                        EmployeeTypeName = t.EmployeeTypeName,
                        BranchName = b.BranchName
                    }).FirstOrDefault();
        }

        /// <summary>
        /// Lists the employees of one branch whose name, code or mobile number contains the text,
        /// with their department and employee type names, sorted by name.
        /// </summary>
        public EmployeeList GetEmployeeList(string SearchText, int BranchId)
        {
            var list = new EmployeeList();
            // The search runs against the first and last name joined by a space, so text that
            // spans both names, such as "A B", matches as well as the code and the mobile number.
            list.EmployeeLists = (from s in _dbContext.tblEmployees
                                  join d in _dbContext.tblDepartments on s.DepartmentId equals d.DepartmentId into ds
                                  from d in ds.DefaultIfEmpty()
                                  join t in _dbContext.tblEmployeeTypes on s.EmployeeTypeId equals t.EmployeeTypeId into ts
                                  from t in ts.DefaultIfEmpty()
                                  where s.BranchId == BranchId && ((s.FirstName + " " + s.LastName).Contains(SearchText)
                                        || s.EmployeeCode.Contains(SearchText) || s.MobileNo.Contains(SearchText))
                                  select new Employee()
                                  {
                                      EmployeeId = s.EmployeeId,
                                      DepartmentId = s.DepartmentId,
                                      EmployeeTypeId = s.EmployeeTypeId,
                                      EmployeeCode = s.EmployeeCode,
                                      FirstName = s.FirstName,
                                      MiddleName = s.MiddleName,
                                      LastName = s.LastName,
                                      PhoneNo = s.PhoneNo,
                                      MobileNo = s.MobileNo,
                                      EmailId = s.EmailId,
                                      CanDrive = s.CanDrive,
                                      IsActive = s.IsActive,
                                      BranchId = s.BranchId,
                                      DepartmentName = d.DepartmentName,
                                      EmployeeTypeName = t.EmployeeTypeName
                                  }).OrderBy(s => s.FirstName).ThenBy(s => s.LastName).ToList();
            return list;
        }

        /// <summary>
        /// Fills the car-manager list: active employees of the branch whose login has role 5,
        /// shown as "First Last (Code)".
        /// </summary>
        public IEnumerable<Employee> FillCarManagerList(int BranchId)
        {
            return FillEmployeeListByRole(BranchId, 5);
        }

        /// <summary>
        /// Fills the service-chef list: active employees of the branch whose login has role 6,
        /// shown as "First Last (Code)".
        /// </summary>
        public IEnumerable<Employee> FillServiceChefList(int BranchId)
        {
            return FillEmployeeListByRole(BranchId, 6);
        }

        /// <summary>
        /// Fills the technician list of a job sheet. No role or employee type marks a technician,
        /// so every active employee of the branch is offered, shown as "First Last (Code)".
        /// </summary>
        public IEnumerable<Employee> FillTechniciansList(int BranchId)
        {
            return _dbContext.tblEmployees.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new Employee()
            {
                FirstName = s.FirstName + " " + s.LastName + " (" + s.EmployeeCode + ")",
                EmployeeId = s.EmployeeId,
            }).OrderBy(s => s.FirstName).ToList();
        }

        /// <summary>
        /// Shared by the car-manager and service-chef lists. The inner join drops employees without
        /// a login row. An employee with several login rows that have the role appears once for
        /// each row.
        /// </summary>
        private IEnumerable<Employee> FillEmployeeListByRole(int BranchId, int RoleId)
        {
            return (from s in _dbContext.tblEmployees
                    join u in _dbContext.tblUsers on s.EmployeeId equals u.EmployeeId
                    where s.BranchId == BranchId && s.IsActive == true && u.RoleId == RoleId
                    select new Employee()
                    {
                        // The display text is placed in FirstName, and the list is then sorted by
                        // that text, which begins with the first name.
                        FirstName = s.FirstName + " " + s.LastName + " (" + s.EmployeeCode + ")",
                        EmployeeId = s.EmployeeId,
                        RoleId = u.RoleId,
                    }).OrderBy(s => s.FirstName).ToList();
        }
        /// <summary>
        /// Returns a fixed list of the eight ABO/Rh blood groups. A new list is built on each call,
        /// so callers may change it without affecting later calls.
        /// </summary>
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
        /// <summary>
        /// Encrypts the UTF-8 bytes of the text with TripleDES and returns the result as Base64.
        /// With a fixed key and ECB there is no IV, so the same input always gives the same output,
        /// and stored values can be matched by encrypting again. For example, a 10-character ASCII
        /// number is 10 bytes, padded to 16, which gives 24 Base64 characters.
        /// </summary>
        public static string Encrypt(string password)
        {
            byte[] data = UTF8Encoding.UTF8.GetBytes(password);
            using (var tripDes = new TripleDESCryptoServiceProvider())
            {
                // Setting Key throws if these bytes are not a length TripleDES accepts.
                tripDes.Key = UTF8Encoding.UTF8.GetBytes(key);
                // ECB uses no IV, which is why the output depends only on the key and the input.
                tripDes.Mode = CipherMode.ECB;
                // PKCS7 always adds 1 to 8 padding bytes, so the ciphertext is the input length
                // rounded up to the next multiple of 8.
                tripDes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = tripDes.CreateEncryptor())
                {
                    byte[] results = transform.TransformFinalBlock(data, 0, data.Length);
                    // Clear is called after TransformFinalBlock, so the returned result has
                    // already been computed.
                    tripDes.Clear();
                    return Convert.ToBase64String(results, 0, results.Length);
                }
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Standard dispose pattern: the context is disposed only on an explicit Dispose call,
        /// never from a finalizer.
        /// </summary>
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
            // The class declares no finalizer, so this call only follows the pattern.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
