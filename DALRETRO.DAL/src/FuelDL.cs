/*
 * Adds, edits, deletes and reads fuel rows of one branch through a single Entity Framework
 * context, which the instance creates in its constructor and releases in Dispose. The write
 * methods catch every exception and report it only as false. Reads project table rows into Fuel
 * objects. The download variant also copies the audit columns and turns the list into a DataTable.
 * AddFuel and UpdateFuel do not check names; IsUniqueFuel is the separate duplicate test.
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
    public class FuelDL:IFuel, IDisposable
    {
        /// <summary>
        /// Shared by every call on this instance, so entities stay tracked between calls. An entity
        /// whose save failed stays in the context and is sent again by the next SaveChanges.
        /// </summary>
        private DALRETROEntities _dbContext;
        /// <summary>
        /// Lets a second Dispose call skip disposing the context again.
        /// </summary>
        private bool disposed = false;

        public FuelDL()
        {
            _dbContext = new DALRETROEntities();

        }

        public bool AddFuel(Fuel _Fuel)
        {
            try
            {
                tblFuel objFuel = new tblFuel
                {
                   FuelName = _Fuel.FuelName,
                   IsActive =_Fuel.IsActive,
                   BranchId=_Fuel.BranchId,
                   UserId=_Fuel.UserId,
                   InsertedDateTime= TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };
                _dbContext.tblFuels.Add(objFuel);
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
            
        }
        public bool UpdateFuel(Fuel _Fuel)
        {
            try
            {
                // Find looks at tracked entities before querying. An unknown id gives null, the
                // next line throws, and the method returns false without saving.
                var fuel = _dbContext.tblFuels.Find(_Fuel.FuelId);
                fuel.FuelName = _Fuel.FuelName;
                fuel.IsActive = _Fuel.IsActive;
                fuel.BranchId = _Fuel.BranchId;
                fuel.UpdateUserId = _Fuel.UpdateUserId;
                fuel.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }
        public Fuel GetFuel(int FuelId)
        {
            // Gives null when no row has the id. Only four fields are filled, so the audit fields
            // keep their defaults.
            return (from s in _dbContext.tblFuels
                    where s.FuelId == FuelId
                    select new Fuel
                    {
                        FuelId = s.FuelId,
                        FuelName = s.FuelName,
                        IsActive = s.IsActive,
                        BranchId = s.BranchId

                    }).FirstOrDefault();
        }

        public FuelList GetFuelList(string SearchText, int BranchId)
        {
            FuelList objFuelList = new FuelList();
            objFuelList.FuelLists = (from s in _dbContext.tblFuels
                                     where s.BranchId == BranchId
                                     && s.FuelName.Contains(SearchText)
                                     select new Fuel
                                     {
                                         FuelId = s.FuelId,
                                         FuelName = s.FuelName,
                                         IsActive = s.IsActive,
                                         BranchId = s.BranchId
                                     }).OrderBy(s => s.FuelName).ToList();
            return objFuelList;
        }

        public bool IsUniqueFuel(string Fuel, int FuelId, int BranchId)
        {
            int Count = 0;

          
            // Zero means a record not yet saved, so every same-branch row counts. Otherwise the
            // record's own row is excluded, so an unchanged name passes. Example: with " Diesel "
            // stored as id 5 in branch 1, ("diesel", 0, 1) counts 1 and returns false, while
            // ("Diesel", 5, 1) counts 0 and returns true.
            if (FuelId == 0)
            {
                Count = _dbContext.tblFuels.Where(s => s.BranchId == BranchId
               && s.FuelName.Trim().ToLower() == Fuel.Trim().ToLower()).Count();
                if (Count == 0)
                {
                    return true;
                }
            }
            else
            {
                Count = _dbContext.tblFuels.Where(s => s.BranchId == BranchId
                && s.FuelId != FuelId
                && s.FuelName.Trim().ToLower() == Fuel.Trim().ToLower()).Count();

                if (Count == 0)
                {
                    return true;
                }
            }
            
            return false;
        }

        public DataTable FuelList_Download(string SearchText, int BranchId)
        {
            FuelList objFuelList = new FuelList();
            objFuelList.FuelLists = (from s in _dbContext.tblFuels
                                     where s.BranchId == BranchId
                                     && s.FuelName.Contains(SearchText)
                                     select new Fuel
                                     {
                                         FuelId = s.FuelId,
                                         FuelName = s.FuelName,
                                         IsActive = s.IsActive,
                                         BranchId = s.BranchId,
                                         UserId=s.UserId,
                                         InsertedDateTime=s.InsertedDateTime,
                                         UpdateUserId=s.UpdateUserId,
                                         LastUpdateDateTime=s.LastUpdateDateTime
                                     }).OrderBy(s => s.FuelName).ToList();
            // The round trip through JSON makes the DataTable columns follow the serialized Fuel
            // properties, with column types inferred from the values.
            string JsonString = JsonConvert.SerializeObject(objFuelList.FuelLists);
            return JsonConvert.DeserializeObject<DataTable>(JsonString);
        }

        public IEnumerable<Fuel> FillFuelList(int BranchId)
        {
            return (from s in _dbContext.tblFuels
                    where s.BranchId == BranchId
                    && s.IsActive == true
                    select new Fuel
                    {
                        FuelId = s.FuelId,
                        FuelName = s.FuelName,
                    }).OrderBy(s => s.FuelName).ToList();
        }

        public bool DeleteFuel(int FuelId)
        {
            try
            {
                // An unknown id gives null and Remove throws, so the method returns false. A
                // failing SaveChanges also returns false.
                var fuel = _dbContext.tblFuels.Find(FuelId);
                _dbContext.tblFuels.Remove(fuel);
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
            // Set even when disposing is false, in which case the context is left untouched.
            this.disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
