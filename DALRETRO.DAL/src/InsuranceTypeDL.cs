/*
 * Keeps the insurance types of each branch in tblInsuranceTypes and reads them back, using one
 * Entity Framework context owned by the instance until Dispose. Add, update and delete wrap their
 * work in a catch-all and return false on any exception, so callers see success only as a flag.
 * Lookups filter by branch and copy table rows into InsuranceType objects. The download path
 * converts its list into a DataTable by serializing to JSON and reading it back. Name uniqueness
 * is checked separately by IsUniqueInsuranceType, not by the write methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;

namespace DALRETRO.DAL
{
    public class InsuranceTypeDL:IInsuranceType, IDisposable
    {
        /// <summary>
        /// One context serves every call on this instance. Entities loaded or added earlier stay
        /// tracked, and a change that failed to save is retried by the next SaveChanges.
        /// </summary>
        private DALRETROEntities _dbContext;
        private bool disposed = false;

        public InsuranceTypeDL()
        {
            _dbContext = new DALRETROEntities();
        }
        
        public bool AddInsuranceType(InsuranceType _InsuranceType)
        {
            try
            {
                tblInsuranceType objInsuranceType = new tblInsuranceType
                {
                    InsuranceTypeName = _InsuranceType.InsuranceTypeName,
                    IsActive = _InsuranceType.IsActive,
                    BranchId = _InsuranceType.BranchId,
                    UserId = _InsuranceType.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };
                _dbContext.tblInsuranceTypes.Add(objInsuranceType);
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool UpdateInsuranceType(InsuranceType _InsuranceType)
        {
            try
            {
                // Find returns a tracked entity if present, else queries. A missing id yields
                // null, the assignment below throws, and false comes back with nothing saved.
                var InsuranceType = _dbContext.tblInsuranceTypes.Find(_InsuranceType.InsuranceTypeId);
                InsuranceType.InsuranceTypeName = _InsuranceType.InsuranceTypeName;
                InsuranceType.IsActive = _InsuranceType.IsActive;
                InsuranceType.BranchId = _InsuranceType.BranchId;
                InsuranceType.UpdateUserId = _InsuranceType.UpdateUserId;
                // Only the update audit pair is written; UserId and InsertedDateTime keep the
                // values from the insert.
                InsuranceType.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public InsuranceType GetInsuranceType(int InsuranceTypeId)
        {
            // Null when the id matches no row. Audit fields are not copied and stay at their
            // defaults.
            return (from s in _dbContext.tblInsuranceTypes
                    where s.InsuranceTypeId == InsuranceTypeId
                    select new InsuranceType
                    {
                        InsuranceTypeId = s.InsuranceTypeId,
                        InsuranceTypeName = s.InsuranceTypeName,
                        IsActive = s.IsActive,
                        BranchId = s.BranchId

                    }).FirstOrDefault();
        }
        
        public InsuranceTypeList GetInsuranceTypeList(string SearchText, int BranchId)
        {
            InsuranceTypeList objInsuranceTypeList = new InsuranceTypeList();
            objInsuranceTypeList.InsuranceTypeLists = (from s in _dbContext.tblInsuranceTypes
                                     where s.BranchId == BranchId
                                     && s.InsuranceTypeName.Contains(SearchText)
                                     select new InsuranceType
                                     {
                                         InsuranceTypeId=s.InsuranceTypeId,
                                         InsuranceTypeName =s.InsuranceTypeName,
                                        IsActive =s.IsActive,
                                        BranchId = s.BranchId
                                     }).OrderBy(s => s.InsuranceTypeName).ToList();
            return objInsuranceTypeList;
        }

        public bool IsUniqueInsuranceType(string InsuranceType, int InsuranceTypeId,  int BranchId)
        {
            int Count = 0;

            // An id of zero stands for an unsaved record, so every row of the branch counts. A
            // non-zero id leaves the record's own row out of the count. Names are compared trimmed
            // and lower-cased. Example: " Full Cover " stored as id 3 in branch 2 makes ("full
            // cover", 0, 2) count 1 and return false, while ("Full Cover", 3, 2) counts 0 and
            // returns true.
            if (InsuranceTypeId == 0)
            {
                Count = _dbContext.tblInsuranceTypes.Where(s => s.BranchId == BranchId
                 && s.InsuranceTypeName.Trim().ToLower() == InsuranceType.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            else
            {
                Count = _dbContext.tblInsuranceTypes.Where(s => s.BranchId == BranchId
                && s.InsuranceTypeId != InsuranceTypeId
                && s.InsuranceTypeName.Trim().ToLower() == InsuranceType.Trim().ToLower()).Count();

                if (Count == 0)
                {
                    return true;
                }
            }
            
            return false;
        }

        public DataTable InsuranceTypeList_Download(string SearchText, int BranchId)
        {
            InsuranceTypeList objInsuranceTypeList = new InsuranceTypeList();
            // InsertedDateTime is not copied into the projection, so the rows are ordered on the
            // table columns before projecting.
            objInsuranceTypeList.InsuranceTypeLists = (from s in _dbContext.tblInsuranceTypes
                                     where s.BranchId == BranchId
                                     && s.InsuranceTypeName.Contains(SearchText)
                                     orderby s.InsertedDateTime, s.InsuranceTypeName
                                     select new InsuranceType
                                     {
                                         // Only four fields are copied, so the audit columns are
                                         // not part of the download. The order, by insertion time
                                         // then name, differs from the name-only order of
                                         // GetInsuranceTypeList.
                                         InsuranceTypeId = s.InsuranceTypeId,
                                         InsuranceTypeName = s.InsuranceTypeName,
                                         IsActive = s.IsActive,
                                         BranchId = s.BranchId
                                     }).ToList();
            // Serializing and reading back yields a DataTable whose columns follow the serialized
            // InsuranceType properties. Properties the projection left unset come out with their
            // default values.
            string JsonString = JsonConvert.SerializeObject(objInsuranceTypeList.InsuranceTypeLists);
            return JsonConvert.DeserializeObject<DataTable>(JsonString);
        }

        public IEnumerable<InsuranceType> FillInsuranceType(int BranchId)
        {
            return (from s in _dbContext.tblInsuranceTypes
                    where s.BranchId == BranchId
                    && s.IsActive == true
                    select new InsuranceType
                    {
                        // Only active rows are returned, with id and name set. No ordering is
                        // applied, so rows arrive in whatever order the database returns them.
                        InsuranceTypeId=s.InsuranceTypeId,
                        InsuranceTypeName = s.InsuranceTypeName,
                    }).ToList();

        }

        public bool DeleteInsuranceType(int InsuranceTypeId)
        {
            try
            {
                // A missing id makes Remove throw on null, so the result is false. A failing
                // SaveChanges likewise gives false.
                var InsuranceType = _dbContext.tblInsuranceTypes.Find(InsuranceTypeId);
                _dbContext.tblInsuranceTypes.Remove(InsuranceType);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();
                }
            }
            // The flag is set even when disposing is false; in that case the context is not
            // touched.
            this.disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
