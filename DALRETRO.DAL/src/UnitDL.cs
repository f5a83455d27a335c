/*
 * Stores and reads unit records per branch, each linked to a unit type, through one Entity
 * Framework context that the constructor creates and Dispose releases. Add, update and delete save
 * at once and return any exception as false. IsUniqueUnit checks a name within the same type and
 * branch before a save. GetUnitList and UnitList_Download search code, name and remark, but only
 * GetUnitList joins the type table to get its name. The Fill methods return queries that have not
 * run yet, so they must be enumerated before the instance is disposed.
 */
using DALRETRO.DAL.Entity;
using DALRETRO.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Core.Repository;
using Newtonsoft.Json;
using System.Data;

namespace DALRETRO.DAL
{
    public class UnitDL : IUnit
    {
        private DALRETROEntities _dbContext;
        private bool disposed = false;

        public UnitDL()
        {
            _dbContext = new DALRETROEntities();
        }

        public bool AddUnit(Unit _Unit)
        {
            try
            {
                // UserId records who created the row; UpdateUserId and UpdateDateTime are left for
                // UpdateUnit.
                var _tblUnit = new tblUnit
                {
                    UnitTypeId = _Unit.UnitTypeId,
                    UnitName = _Unit.UnitName,
                    UnitCode = _Unit.UnitCode,
                    IsActive = _Unit.IsActive,
                    BranchId = _Unit.BranchId,
                    Remark = _Unit.Remark,
                    UserId = _Unit.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time"),
                };
                _dbContext.tblUnits.Add(_tblUnit);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool UpdateUnit(Unit _Unit)
        {
            try
            {
                // An unknown id gives null from Find, so the first assignment throws and the
                // method returns false. Unlike UpdateTax, this method takes BranchId from the
                // input.
                tblUnit _tblUnit = _dbContext.tblUnits.Find(_Unit.UnitId);
                _tblUnit.UnitId = _Unit.UnitId;
                _tblUnit.UnitTypeId = _Unit.UnitTypeId;
                _tblUnit.UnitName = _Unit.UnitName;
                _tblUnit.UnitCode = _Unit.UnitCode;
                _tblUnit.IsActive = _Unit.IsActive;
                _tblUnit.BranchId = _Unit.BranchId;
                _tblUnit.Remark = _Unit.Remark;
                _tblUnit.UpdateUserId = _Unit.UpdateUserId;
                _tblUnit.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");

                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Unit GetUnit(int UnitId)
        {
            return _dbContext.tblUnits.Where(s => s.UnitId == UnitId).Select(s => new Unit()
            {
                UnitId = s.UnitId,
                UnitTypeId = s.UnitTypeId,
                UnitName = s.UnitName,
                UnitCode = s.UnitCode,
                Remark = s.Remark,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
            }).FirstOrDefault();
        }

        public bool IsUniqueUnit(string UnitName, int UnitId, int UnitTypeId, int BranchId)
        {
            int total = 0;
            // A UnitId of 0 means a new unit; otherwise the unit itself is left out of the count.
            // Names clash only within the same branch and unit type, ignoring case and outer
            // spaces, so "Box" can exist once under each type. The unit code is not checked.
            if (UnitId == 0)
            {
                total = _dbContext.tblUnits.Where(s => s.BranchId == BranchId && s.UnitTypeId == UnitTypeId && s.UnitName.Trim().ToLower() == UnitName.Trim().ToLower()).Count();

                if (total == 0)
                {
                    return true;
                }
            }
            else
            {
                total = _dbContext.tblUnits.Where(s => s.BranchId == BranchId && s.UnitTypeId == UnitTypeId && s.UnitId != UnitId && s.UnitName.Trim().ToLower() == UnitName.Trim().ToLower()).Count();

                if (total == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool DeleteUnit(int UnitId)
        {
            try
            {
                // Any exception from the lookup, the removal or the save is returned as false.
                tblUnit _tblUnit = _dbContext.tblUnits.Find(UnitId);
                _dbContext.tblUnits.Remove(_tblUnit);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the units of one branch whose code, name or remark contains the text, with the
        /// unit type's name, sorted by code and then name.
        /// </summary>
        public UnitList GetUnitList(string SearchText, int BranchId)
        {
            UnitList objUnitList = new UnitList();
            // This is a left join, so a unit with no matching type row is still listed; because
            // the query runs as SQL, its UnitType is null instead of causing an exception.
            objUnitList.UnitLists = (from s in _dbContext.tblUnits
                                     join t in _dbContext.tblUnitTypes on s.UnitTypeId equals t.UnitTypeId into ts
                                     from t in ts.DefaultIfEmpty()
                                     where s.BranchId == BranchId && (s.UnitCode.Contains(SearchText) || s.UnitName.Contains(SearchText) || s.Remark.Contains(SearchText))
                                     select new Unit
                                     {
                                         UnitId = s.UnitId,
                                         UnitTypeId = s.UnitTypeId,
                                         UnitName = s.UnitName,
                                         UnitCode = s.UnitCode,
                                         Remark = s.Remark,
                                         IsActive = s.IsActive,
                                         BranchId = s.BranchId,
                                         UnitType = t.UnitTypeName
                                     }).OrderBy(s => s.UnitCode).ThenBy(s => s.UnitName).ToList();
            return objUnitList;
        }
        public DataTable UnitList_Download(string SearchText, int BranchId)
        {
            try
            {
                UnitList objUnitList = new UnitList();

                // This query has no type join, so UnitType stays unset; the audit fields are
                // filled instead.
                objUnitList.UnitLists = _dbContext.tblUnits.Where(s => s.BranchId == BranchId && (s.UnitCode.Contains(SearchText) || s.UnitName.Contains(SearchText) || s.Remark.Contains(SearchText))).Select(s => new Unit()
                {
                    UnitId = s.UnitId,
                    UnitTypeId = s.UnitTypeId,
                    UnitName = s.UnitName,
                    UnitCode = s.UnitCode,
                    Remark = s.Remark,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    UpdateUserId = s.UpdateUserId,
                    UpdateDateTime = s.UpdateDateTime,
                }).OrderBy(s => s.UnitCode).ThenBy(s => s.UnitName).ToList();

                // Json.NET rebuilds the list as a DataTable with one column per serialized Unit
                // property.
                String JsonString = JsonConvert.SerializeObject(objUnitList.UnitLists);
                var _Table = JsonConvert.DeserializeObject<DataTable>(JsonString);
                return _Table;
            }
            catch (Exception ex)
            {
                // Failures are written to the console and null is returned, so callers must handle
                // a null table. TaxList_Download, by contrast, lets exceptions pass through.
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        public IEnumerable<Unit> FillUnit(int BranchId)
        {
            // Returns the branch's active units, each labelled with its name and then its code in
            // parentheses. The result is not sorted, and the query does not run until it is
            // enumerated.
            var result = _dbContext.tblUnits.Where(s => s.BranchId == BranchId && s.IsActive == true).Select(s => new Unit()
            {
                UnitId = s.UnitId,
                UnitName = s.UnitName + " (" + s.UnitCode + " )",
            });
            return result;
        }

        public IEnumerable<UnitType> FillUnitType()
        {
            // Returns all unit types in no fixed order. The query runs only when the result is
            // enumerated, so the context must still be open then.
            var result = _dbContext.tblUnitTypes.Select(s => new UnitType()
            {
                UnitTypeId = s.UnitTypeId,
                UnitTypeName = s.UnitTypeName
            });
            return result;
        }

        public IEnumerable<Unit> FillStructureUnit()
        {
            // Returns only units whose UnitTypeId is 2, from every branch, active or not.
            var result = _dbContext.tblUnits.Where(s => s.UnitTypeId ==2 ).Select(s => new Unit()
            {
                UnitId = s.UnitId,
                UnitName = s.UnitName
            });
            return result;
        }

        /// <summary>
        /// The flag keeps the context from being disposed twice; Dispose(false) only sets the flag.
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
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
