/*
 * Repository for vehicle types that maps the core VehicleType model to tblVehicleType rows and
 * back, scoped by branch. One context is created in the constructor and shared by every method, so
 * tracked entities and pending changes stay in it until Dispose. Write methods report success as a
 * bool and swallow every exception, while reads return projections that fill only some fields. Add
 * and Update never call IsUniqueVehicleType, so the duplicate-name check must be made before them.
 */
using DALRETRO.DAL.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Core.Entity;

namespace DALRETRO.DAL
{
  public  class VehicleTypeDL : DALRETRO.Core.Repository.IVehicleType, IDisposable
    {
        DALRETROEntities _dbContext;
        public VehicleTypeDL()
        {
            _dbContext = new DALRETROEntities();
        }
        private bool disposed = false;

        /// <summary>
        /// The insert stamp is the local clock converted to the Central European Standard Time
        /// zone. If the host lacks that zone id, the conversion throws and the method returns false
        /// before anything is added.
        /// </summary>
        public bool AddVehicleType(DALRETRO.Core.Entity.VehicleType _vehicleType)
        {
            try
            {
                tblVehicleType tblobj = new tblVehicleType
                {
                    VehicleTypeName = _vehicleType.VehicleTypeName,                    
                    IsActive = _vehicleType.IsActive,                    
                    UserId = _vehicleType.UserId,
                    BranchId = _vehicleType.BranchId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };
                _dbContext.tblVehicleTypes.Add(tblobj);
                // If saving fails, the new entity stays tracked as Added in the shared context, so
                // a later SaveChanges on this instance would try to insert it again.
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateVehicleType(DALRETRO.Core.Entity.VehicleType _vehicleType)
        {
            try
            {
                // Find returns an already tracked entity if there is one, else queries the
                // database. An unknown id gives null, the next line throws, and the method returns
                // false.
                tblVehicleType tblobj = _dbContext.tblVehicleTypes.Find(_vehicleType.VehicleTypeId);
                tblobj.VehicleTypeName = _vehicleType.VehicleTypeName;                
                tblobj.IsActive = _vehicleType.IsActive;                
                tblobj.UpdateUserId = _vehicleType.UpdateUserId;
                tblobj.BranchId = _vehicleType.BranchId;
                tblobj.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public DALRETRO.Core.Entity.VehicleType GetVehicleType(int VehicleTypeId)
        {
            // Returns null when no row has this id; audit fields are left unset.
            return _dbContext.tblVehicleTypes.Where(s => s.VehicleTypeId == VehicleTypeId).Select(s => new DALRETRO.Core.Entity.VehicleType
            {
                VehicleTypeId = s.VehicleTypeId,
                VehicleTypeName = s.VehicleTypeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId                
            }).FirstOrDefault();
        }
        public DALRETRO.Core.Entity.VehicleTypeList GetVehicleTypeList(string SearchText, int BranchId)
        {
            DALRETRO.Core.Entity.VehicleTypeList _VehicleTypeList = new DALRETRO.Core.Entity.VehicleTypeList();

            // The name filter becomes a substring match in the database, so an empty SearchText
            // lists every named row of the branch; results are sorted by name.
            _VehicleTypeList.VehicleTypeLists = _dbContext.tblVehicleTypes.Where(s=>s.BranchId==BranchId && s.VehicleTypeName.Contains(SearchText)).Select(s => new DALRETRO.Core.Entity.VehicleType
            {

                VehicleTypeId = s.VehicleTypeId,
                VehicleTypeName = s.VehicleTypeName,
                IsActive = s.IsActive,
                BranchId=s.BranchId

            }).OrderBy(s => s.VehicleTypeName).ToList();



            return _VehicleTypeList;
        }
        /// <summary>
        /// Compares names trimmed and lowercased within one branch, so the same name may exist in
        /// other branches. VehicleTypeId 0 means a new record and checks all rows; any other id
        /// excludes that record, so saving an item under its own name passes. Example: existing
        /// 'Truck' and input ' truck' with id 0 give a count of 1, so the result is false.
        /// </summary>
        public bool IsUniqueVehicleType(string VehicleType, int VehicleTypeId, int BranchId)
        {
            int Cnt = 0;
            if (VehicleTypeId == 0)
            {
                Cnt = _dbContext.tblVehicleTypes.Where(s => s.BranchId == BranchId && s.VehicleTypeName.Trim().ToLower() == VehicleType.Trim().ToLower() ).Count();
                if (Cnt == 0)
                {
                    return true;
                }
            }
            else
            {
                Cnt = _dbContext.tblVehicleTypes.Where(s => s.BranchId == BranchId && s.VehicleTypeId != VehicleTypeId && s.VehicleTypeName.Trim().ToLower() == VehicleType.Trim().ToLower()).Count();
                if (Cnt == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the same filter and order as GetVehicleTypeList but adds the audit fields. The list
        /// is serialized to JSON and read back with Json.NET, which builds a DataTable whose
        /// columns follow the serialized property names.
        /// </summary>
        public System.Data.DataTable VehicleTypeList_Download(string SearchText, int BranchId)
        {
            DALRETRO.Core.Entity.VehicleTypeList _VehicleTypeList = new DALRETRO.Core.Entity.VehicleTypeList();

            _VehicleTypeList.VehicleTypeLists = _dbContext.tblVehicleTypes.Where(s=>s.BranchId==BranchId && s.VehicleTypeName.Contains(SearchText)).Select(s => new DALRETRO.Core.Entity.VehicleType
            {

                VehicleTypeId = s.VehicleTypeId,
                VehicleTypeName = s.VehicleTypeName,
                IsActive = s.IsActive,
                BranchId = s.BranchId,
                UserId = s.UserId,
                InsertedDateTime = s.InsertedDateTime,
                UpdateUserId = s.UpdateUserId,
                LastUpdateDateTime = s.LastUpdateDateTime

            }).OrderBy(s => s.VehicleTypeName).ToList();


            var jsonResult = Newtonsoft.Json.JsonConvert.SerializeObject(_VehicleTypeList.VehicleTypeLists);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<System.Data.DataTable>(jsonResult);

        }
        /// <summary>
        /// Returns only the branch's active types, with just id and name set and no ordering
        /// applied.
        /// </summary>
        public IEnumerable<DALRETRO.Core.Entity.VehicleType> FillVehicleType(int BranchId)
        {
            return _dbContext.tblVehicleTypes.Where(s=>s.BranchId==BranchId && s.IsActive==true).Select(s => new DALRETRO.Core.Entity.VehicleType
            {

               VehicleTypeId=s.VehicleTypeId,
                VehicleTypeName=s.VehicleTypeName

            }).ToList();
        }
        public bool DeleteVehicleType(int VehicleTypeId)
        {
            try
            {
                // An unknown id makes Find return null and Remove throw, so the method returns
                // false; a failed save also returns false.
                var tblobj = _dbContext.tblVehicleTypes.Find(VehicleTypeId);
                _dbContext.tblVehicleTypes.Remove(tblobj);
                _dbContext.SaveChanges();
                return true;    
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sets disposed even when disposing is false, so a later call does nothing; only the
        /// context is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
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
