/*
 * Stores and reads company records through one Entity Framework context, which each instance
 * creates and holds until Dispose. Add, update and delete copy fields between a Company object and
 * a tblCompany row and save at once. They turn any exception into false instead of throwing.
 * GetCompany maps the first row back into a Company. FillCompanyDetails skips the entity model and
 * runs raw SQL on the context's own connection, loading the rows into a DataTable.
 */
using Newtonsoft.Json;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.DAL.Entity;

namespace DALRETRO.DAL
{
    /// <summary>
    /// class for Company services.
    /// </summary>
    public class CompanyDL : ICompany, IDisposable
    {
        #region Variables

        /// <summary>
        /// DB context
        /// </summary>
        private DALRETROEntities _dbContext;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CompanyDL"/> class.
        /// </summary>
        public CompanyDL()
        {
            // The context lives as long as the instance, so entities tracked by one call stay
            // tracked for later calls on the same object.
            _dbContext = new DALRETROEntities();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method for Add Company details.
        /// </summary>
        /// <param name="s">request parameter</param>
        /// <returns>returns true if company added successfully</returns>
        public bool AddCompany(Company s)
        {
            try
            {
                // CompanyId is not set here, so the database assigns the key on save. The insert
                // time is the current time converted into the Central European zone.
                var _Company = new tblCompany()
                {
                    CompanyName = s.CompanyName,
                    ContactPerson = s.ContactPerson,
                    RegistrationNo = s.RegistrationNo,
                    Address1 = s.Address1,
                    Address2 = s.Address2,
                    Address3 = s.Address3,
                    CountryId = s.CountryId,
                    StateId = s.StateId,
                    CityId = s.CityId,
                    Zipcode = s.Zipcode,
                    PhoneNo = s.PhoneNo,
                    MobileNo = s.MobileNo,
                    AlternateMobileNo = s.AlternateMobileNo,
                    FaxNo = s.FaxNo,
                    EmailId = s.EmailId,
                    GSTNo = s.GSTNo,
                    PANNo = s.PANNo,
                    URL = s.URL,
                    UserId = s.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                };
                _dbContext.tblCompanies.Add(_Company);
                // Nothing is written until this call. A failure here, such as a constraint
                // violation, is caught below and reported as false.
                _dbContext.SaveChanges();
                return true;
            }
            catch 
            {
                // Any exception ends up here, including the one a null s causes, so callers only
                // see false and get no reason.
                return false;
            }
        }
        /// <summary>
        /// Method for update company details.
        /// </summary>
        /// <param name="s">request parameter</param>
        /// <returns>returns true if company updated successfully</returns>
        public bool UpdateCompany(Company s)
        {
            try
            {
                // Find checks tracked entities first, then the database. For an unknown id it
                // returns null, so the next assignment throws and the catch turns that into false.
                var _Company = _dbContext.tblCompanies.Find(s.CompanyId);
                _Company.CompanyName = s.CompanyName;
                _Company.ContactPerson = s.ContactPerson;
                _Company.RegistrationNo = s.RegistrationNo;
                _Company.Address1 = s.Address1;
                _Company.Address2 = s.Address2;
                _Company.Address3 = s.Address3;
                _Company.CountryId = s.CountryId;
                _Company.StateId = s.StateId;
                _Company.CityId = s.CityId;
                _Company.Zipcode = s.Zipcode;
                _Company.PhoneNo = s.PhoneNo;
                _Company.MobileNo = s.MobileNo;
                _Company.AlternateMobileNo = s.AlternateMobileNo;
                _Company.FaxNo = s.FaxNo;
                _Company.EmailId = s.EmailId;
                _Company.GSTNo = s.GSTNo;
                _Company.PANNo = s.PANNo;
                _Company.URL = s.URL;
                // Only the update fields change here; UserId and InsertedDateTime keep the values
                // set at insert.
                _Company.UpdateUserId = s.UpdateUserId;
                _Company.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // Changes to the tracked entity are detected here, so only the edited columns are
                // written.
                _dbContext.SaveChanges();
                return true;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Method for get company details.
        /// </summary>
        /// <returns>Returns the first company</returns>
        public Company GetCompany()
        {
            // With no ordering, the database decides which row comes first. On an empty table
            // FirstOrDefault returns null. UserId and the audit fields are not copied.
            return _dbContext.tblCompanies.Select(s => new Company
            {
                CompanyId = s.CompanyId,
                CompanyName = s.CompanyName,
                ContactPerson = s.ContactPerson,
                RegistrationNo = s.RegistrationNo,
                Address1 = s.Address1,
                Address2 = s.Address2,
                Address3 = s.Address3,
                CountryId = s.CountryId,
                StateId = s.StateId,
                CityId = s.CityId,
                Zipcode = s.Zipcode,
                PhoneNo = s.PhoneNo,
                MobileNo = s.MobileNo,
                AlternateMobileNo = s.AlternateMobileNo,
                FaxNo = s.FaxNo,
                EmailId = s.EmailId,
                GSTNo = s.GSTNo,
                PANNo = s.PANNo,
                URL = s.URL
            }).FirstOrDefault();
        }

        /// <summary>
        /// Method for FillCompanyDetails.
        /// </summary>
        /// <returns>Returns the datatable</returns>
        public DataTable FillCompanyDetails()
        {
            string SQL = string.Empty;
            // The three address parts are joined with single spaces, so "A", "B" and "C" become "A
            // B C".
            SQL = "SELECT tc.CompanyName,CONCAT(tc.Address1, ' ',tc.Address2,' ',tc.Address3) As Address,tc.Zipcode FROM tblCompany tc";
            DbCommand cmd = _dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = SQL;
            cmd.CommandType = CommandType.Text;
            // Both branches end with Open, so the command always runs on a freshly opened
            // connection; an already open one is closed first.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();
            DbDataReader reader = cmd.ExecuteReader();
            var table = new DataTable("Company");
            table.Load(reader);
            return table;
        }

        /// <summary>
        /// Method for delete company details.
        /// </summary>
        /// <param name="CompanyId">request parameter</param>
        /// <returns>returns true if company deleted successfully</returns>
        public bool DeleteCompany(int CompanyId)
        {
            try
            {
                // A missing id gives null here, Remove then throws, and the method returns false.
                var company = _dbContext.tblCompanies.Find(CompanyId);
                _dbContext.tblCompanies.Remove(company);
                _dbContext.SaveChanges();
                return true;
            }
            catch 
            {
                return false;
            }
        }
        #endregion

        #region IDisposable Support
        // To detect redundant calls to Dispose
        private bool disposed = false;
        /// <summary>
        /// disposing is true only when called through Dispose, and only then is the managed context
        /// released.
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
            // Set after the check, so a second Dispose call does nothing.
            disposed = true;
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
