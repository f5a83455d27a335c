/*
 * Maps vehicle rows in tblVehicles to and from Vehicle objects: insert, update, delete, read one,
 * list, check number uniqueness and export as a DataTable. Every method works through one
 * DALRETROEntities context created in the constructor and released by Dispose, so calls on one
 * instance share that context's change tracking. Write methods copy fields onto a table entity,
 * stamp the current time converted to Central European time, call SaveChanges and turn any
 * exception into false. Read methods build Vehicle objects inside the query; list and export
 * filter by branch and search text and sort by registration name, then number.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.DAL
{
    public class VehicleDL : IVehicle, IDisposable
    {
        #region [Variables]
        /// <summary>
        /// Created once per instance and used by every method, so entities loaded or added by one
        /// call stay tracked for later calls until Dispose releases it.
        /// </summary>
        private DALRETROEntities _dbContext;
        /// <summary>
        /// Set by Dispose(bool) so that a second Dispose call does not dispose the context again.
        /// </summary>
        private bool disposed = false;
        #endregion
        #region [Methods]
        public VehicleDL()
        {
            // The caller owns this instance and must dispose it to free the context.
            _dbContext = new DALRETROEntities();
        }
        /// <summary>
        /// Inserts a new row from the given Vehicle and returns true once SaveChanges succeeds.
        /// VehicleId is not copied, and the update and delete audit fields are left unset.
        /// InsertedDateTime is the machine's local time converted to Central European time; if that
        /// zone id is not found on the system, the conversion throws and the method returns false.
        /// </summary>
        public bool AddVehicle(Vehicle _Vehicle)
        {
            try
            {
                var AddVehicle = new tblVehicle
                {
                    MakeId = _Vehicle.MakeId,
                    MakeModelId = _Vehicle.MakeModelId,
                    FuelId = _Vehicle.FuelId,
                    ColorId = _Vehicle.ColorId,
                    VehicleNo = _Vehicle.VehicleNo,
                    VehicleRegistrationName = _Vehicle.VehicleRegistrationName,
                    VehicleTypeId = _Vehicle.VehicleTypeId,
                    VehicleAverage = _Vehicle.VehicleAverage,
                    ChasisNo = _Vehicle.ChasisNo,
                    EngineNo= _Vehicle.EngineNo,
                    FinanceBankName = _Vehicle.FinanceBankName,
                    FinanceFrom = _Vehicle.FinanceFrom,
                    FinanceTo = _Vehicle.FinanceTo,
                    GPSDeviceIMEI = _Vehicle.GPSDeviceIMEI,
                    InsuranceAmount = _Vehicle.InsuranceAmount,
                    InsuranceCompanyName = _Vehicle.InsuranceCompanyName,
                    InsuranceFrom = _Vehicle.InsuranceFrom,
                    InsuranceTo = _Vehicle.InsuranceTo,
                    InsuranceTypeId = _Vehicle.InsuranceTypeId,
                    IsAc = _Vehicle.IsAc,
                    IsFinance = _Vehicle.IsFinance,
                    IsGPSTracker = _Vehicle.IsGPSTracker,
                    MinimumFare = _Vehicle.MinimumFare,
                    NoofWheels = _Vehicle.NoofWheels,
                    OtherDetails = _Vehicle.OtherDetails,
                    PermitId = _Vehicle.PermitId,
                    PerMonth = _Vehicle.PerMonth,
                    RentPerDay = _Vehicle.RentPerDay,
                    RentPerKM = _Vehicle.RentPerKM,
                    ServiceDetails = _Vehicle.ServiceDetails,
                    SittingCapacity = _Vehicle.SittingCapacity,
                    WithAC = _Vehicle.WithAC,
                    WithoutAC = _Vehicle.WithoutAC,
                    WithFuel = _Vehicle.WithFuel,
                    WithoutFuel = _Vehicle.WithoutFuel,
                    IsActive = _Vehicle.IsActive,
                    BranchId = _Vehicle.BranchId,
                    UserId = _Vehicle.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")

                };
                // Add only queues the insert; nothing reaches the database until the next line.
                _dbContext.tblVehicles.Add(AddVehicle);
                _dbContext.SaveChanges();
                // Any exception above, from the conversion, validation or the database, ends in
                // false, so the caller cannot tell a failure's cause from the result.
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the row by VehicleId and overwrites its fields with the given values, then saves.
        /// The inserting UserId and InsertedDateTime are left as they were; only UpdateUserId and
        /// UpdateDateTime record who changed it and when.
        /// </summary>
        public bool UpdateVehicle(Vehicle _Vehicle)
        {
            try
            {
                // Find first checks entities this context already tracks and queries the database
                // only if needed. If no row has this id it yields null, the next assignment
                // throws, and the catch returns false.
                var EditVehicle = _dbContext.tblVehicles.Find(_Vehicle.VehicleId);
                EditVehicle.VehicleId = _Vehicle.VehicleId;
                EditVehicle.MakeId = _Vehicle.MakeId;
                EditVehicle.MakeModelId = _Vehicle.MakeModelId;
                EditVehicle.FuelId = _Vehicle.FuelId;
                EditVehicle.ColorId = _Vehicle.ColorId;
                EditVehicle.VehicleNo = _Vehicle.VehicleNo;
                EditVehicle.VehicleRegistrationName = _Vehicle.VehicleRegistrationName;
                EditVehicle.VehicleTypeId = _Vehicle.VehicleTypeId;
                EditVehicle.VehicleAverage = _Vehicle.VehicleAverage;
                EditVehicle.ChasisNo = _Vehicle.ChasisNo;
                EditVehicle.EngineNo = _Vehicle.EngineNo;
                EditVehicle.FinanceBankName = _Vehicle.FinanceBankName;
                EditVehicle.FinanceFrom = _Vehicle.FinanceFrom;
                EditVehicle.FinanceTo = _Vehicle.FinanceTo;
                EditVehicle.GPSDeviceIMEI = _Vehicle.GPSDeviceIMEI;
                EditVehicle.InsuranceAmount = _Vehicle.InsuranceAmount;
                EditVehicle.InsuranceCompanyName = _Vehicle.InsuranceCompanyName;
                EditVehicle.InsuranceFrom = _Vehicle.InsuranceFrom;
                EditVehicle.InsuranceTo = _Vehicle.InsuranceTo;
                EditVehicle.InsuranceTypeId = _Vehicle.InsuranceTypeId;
                EditVehicle.IsAc = _Vehicle.IsAc;
                EditVehicle.IsFinance = _Vehicle.IsFinance;
                EditVehicle.IsGPSTracker = _Vehicle.IsGPSTracker;
                EditVehicle.MinimumFare = _Vehicle.MinimumFare;
                EditVehicle.NoofWheels = _Vehicle.NoofWheels;
                EditVehicle.OtherDetails = _Vehicle.OtherDetails;
                EditVehicle.PermitId = _Vehicle.PermitId;
                EditVehicle.PerMonth = _Vehicle.PerMonth;
                EditVehicle.RentPerDay = _Vehicle.RentPerDay;
                EditVehicle.RentPerKM = _Vehicle.RentPerKM;
                EditVehicle.ServiceDetails = _Vehicle.ServiceDetails;
                EditVehicle.SittingCapacity = _Vehicle.SittingCapacity;
                EditVehicle.WithAC = _Vehicle.WithAC;
                EditVehicle.WithoutAC = _Vehicle.WithoutAC;
                EditVehicle.WithFuel = _Vehicle.WithFuel;
                EditVehicle.WithoutFuel = _Vehicle.WithoutFuel;
                EditVehicle.IsActive = _Vehicle.IsActive;
                EditVehicle.IsActive = _Vehicle.IsActive;
                EditVehicle.BranchId = _Vehicle.BranchId;
                EditVehicle.UpdateUserId = _Vehicle.UpdateUserId;
                // The same Central European conversion as in AddVehicle, so inserted and updated
                // times are in one zone.
                EditVehicle.UpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                // The entity is tracked after Find, so SaveChanges writes only the changed columns
                // without any explicit Update call.
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the vehicle with this id, or null when none exists because of FirstOrDefault.
        /// The audit fields (UserId, inserted and updated user and time) are not read, so they stay
        /// at their defaults on the result.
        /// </summary>
        public Vehicle GetVehicle(int VehicleId)
        {
            return _dbContext.tblVehicles.Where(s => s.VehicleId == VehicleId).Select(s => new Vehicle
            {
        VehicleId= s.VehicleId,
        MakeId= s.MakeId,
        MakeModelId= s.MakeModelId,
        FuelId= s.FuelId,
        ColorId= s.ColorId,
        VehicleNo= s.VehicleNo,
        VehicleRegistrationName= s.VehicleRegistrationName,
        VehicleTypeId= s.VehicleTypeId,
        VehicleAverage= s.VehicleAverage,
        ChasisNo= s.ChasisNo,
        EngineNo= s.EngineNo,
        FinanceBankName= s.FinanceBankName,
        FinanceFrom= s.FinanceFrom,
        FinanceTo= s.FinanceTo,
        GPSDeviceIMEI= s.GPSDeviceIMEI,
        InsuranceAmount= s.InsuranceAmount,
        InsuranceCompanyName= s.InsuranceCompanyName,
        InsuranceFrom= s.InsuranceFrom,
        InsuranceTo= s.InsuranceTo,
        InsuranceTypeId= s.InsuranceTypeId,
        IsAc= s.IsAc,
        IsFinance= s.IsFinance,
        IsGPSTracker= s.IsGPSTracker,
        MinimumFare= s.MinimumFare,
        NoofWheels= s.NoofWheels,
        OtherDetails= s.OtherDetails,
        PermitId= s.PermitId,
        PerMonth= s.PerMonth,
        RentPerDay= s.RentPerDay,
        RentPerKM= s.RentPerKM,
        ServiceDetails= s.ServiceDetails,
        SittingCapacity= s.SittingCapacity,
        WithAC= s.WithAC,
        WithoutAC= s.WithoutAC,
        WithFuel= s.WithFuel,
        WithoutFuel= s.WithoutFuel,
        IsActive= s.IsActive,
        BranchId= s.BranchId,
          
            }).FirstOrDefault();
        }
        /// <summary>
        /// Returns true when no other vehicle in the branch has the same number, ignoring case and
        /// surrounding spaces. VehicleId 0 is treated as a new vehicle and checks every row in the
        /// branch; any other id leaves that vehicle out, so saving an existing vehicle under its
        /// own number still passes. For example, with " ab12 " stored in branch 3, passing "AB12",
        /// id 0, branch 3 counts one match and returns false; passing the stored row's own id
        /// counts zero and returns true.
        /// </summary>
        public bool IsUniqueVehicleNo(string VehicleNo,int VehicleId,int BranchId)
        {
            int count = 0;
            if (VehicleId == 0)
            {
                // Trim and ToLower run on both sides inside the query, so the comparison is done
                // by the database on normalized values.
                count = _dbContext.tblVehicles.Where(s => s.BranchId == BranchId && s.VehicleNo.Trim().ToLower() == VehicleNo.Trim().ToLower()).Count();
                if (count == 0)
                {
                    return true;
                }
            }
            else
            {
                count = _dbContext.tblVehicles.Where(s => s.BranchId == BranchId && s.VehicleId != VehicleId && s.VehicleNo.Trim().ToLower() == VehicleNo.Trim().ToLower()).Count();
                if (count == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Lists the vehicles of one branch whose number or registration name contains the text,
        /// with the make and model names, sorted like the download.
        /// </summary>
        public VehicleList GetVehicleList(string SearchText, int BranchId)
        {
            VehicleList _Result = new VehicleList();
            // Both joins are left joins through DefaultIfEmpty, so a vehicle whose make or model
            // is missing is still listed with a null MakeName or MakeModelName. Only the fields
            // needed for a list are copied; finance, rent, fare and audit fields stay at their
            // defaults. An empty search text matches any non-null number or registration name.
            _Result.VehicleLists = (from s in _dbContext.tblVehicles
                                    join m in _dbContext.tblMakes on s.MakeId equals m.MakeId into ms
                                    from m in ms.DefaultIfEmpty()
                                    join mm in _dbContext.tblMakeModels on s.MakeModelId equals mm.MakeModelId into mms
                                    from mm in mms.DefaultIfEmpty()
                                    where s.BranchId == BranchId && (s.VehicleNo.Contains(SearchText) || s.VehicleRegistrationName.Contains(SearchText))
                                    select new Vehicle
                                    {
                                        VehicleId = s.VehicleId,
                                        MakeId = s.MakeId,
                                        MakeModelId = s.MakeModelId,
                                        FuelId = s.FuelId,
                                        ColorId = s.ColorId,
                                        VehicleNo = s.VehicleNo,
                                        VehicleRegistrationName = s.VehicleRegistrationName,
                                        VehicleTypeId = s.VehicleTypeId,
                                        PermitId = s.PermitId,
                                        SittingCapacity = s.SittingCapacity,
                                        NoofWheels = s.NoofWheels,
                                        IsAc = s.IsAc,
                                        InsuranceTypeId = s.InsuranceTypeId,
                                        InsuranceCompanyName = s.InsuranceCompanyName,
                                        InsuranceFrom = s.InsuranceFrom,
                                        InsuranceTo = s.InsuranceTo,
                                        VehicleAverage = s.VehicleAverage,
                                        IsActive = s.IsActive,
                                        BranchId = s.BranchId,
                                        MakeName = m.MakeName,
                                        MakeModelName = mm.ModelName
                                    }).OrderBy(s => s.VehicleRegistrationName).ThenBy(s => s.VehicleNo).ToList();
            // VehicleLists always holds a list, empty when nothing matches, never null.
            return _Result;
        }
        /// <summary>
        /// Exports the branch's matching vehicles as a DataTable with one column for each Vehicle
        /// property, including the audit fields, using the same filter and sort as GetVehicleList
        /// but with no make or model names.
        /// </summary>
        public System.Data.DataTable VehicleList_Download(string SearchText,int BranchId)
        {
            // The VehicleList wrapper only holds the query result until it is serialized below.
            VehicleList _Result = new VehicleList();
            _Result.VehicleLists = _dbContext.tblVehicles.Where(s => s.BranchId == BranchId
                  && (s.VehicleNo.Contains(SearchText) || s.VehicleRegistrationName.Contains(SearchText))).Select(s => new Vehicle
            {
        VehicleId= s.VehicleId,
        MakeId= s.MakeId,
        MakeModelId= s.MakeModelId,
        FuelId= s.FuelId,
        ColorId= s.ColorId,
        VehicleNo= s.VehicleNo,
        VehicleRegistrationName= s.VehicleRegistrationName,
        VehicleTypeId= s.VehicleTypeId,
        VehicleAverage= s.VehicleAverage,
        ChasisNo= s.ChasisNo,
        EngineNo= s.EngineNo,
        FinanceBankName= s.FinanceBankName,
        FinanceFrom= s.FinanceFrom,
        FinanceTo= s.FinanceTo,
        GPSDeviceIMEI= s.GPSDeviceIMEI,
        InsuranceAmount= s.InsuranceAmount,
        InsuranceCompanyName= s.InsuranceCompanyName,
        InsuranceFrom= s.InsuranceFrom,
        InsuranceTo= s.InsuranceTo,
        InsuranceTypeId= s.InsuranceTypeId,
        IsAc= s.IsAc,
        IsFinance= s.IsFinance,
        IsGPSTracker= s.IsGPSTracker,
        MinimumFare= s.MinimumFare,
        NoofWheels= s.NoofWheels,
        OtherDetails= s.OtherDetails,
        PermitId= s.PermitId,
        PerMonth= s.PerMonth,
        RentPerDay= s.RentPerDay,
        RentPerKM= s.RentPerKM,
        ServiceDetails= s.ServiceDetails,
        SittingCapacity= s.SittingCapacity,
        WithAC= s.WithAC,
        WithoutAC= s.WithoutAC,
        WithFuel= s.WithFuel,
        WithoutFuel= s.WithoutFuel,
        IsActive= s.IsActive,
        BranchId= s.BranchId,
        UserId= s.UserId,
        InsertedDateTime= s.InsertedDateTime,
        UpdateUserId= s.UpdateUserId,
        UpdateDateTime= s.UpdateDateTime,
            }).OrderBy(s => s.VehicleRegistrationName).ThenBy(s => s.VehicleNo).ToList();
            // Serializing to JSON and reading it back as a DataTable makes each Vehicle property a
            // column and each vehicle a row. Json.NET picks each column's type from the values in
            // the first row.
            var json = JsonConvert.SerializeObject(_Result.VehicleLists);
            return JsonConvert.DeserializeObject<DataTable>(json);
        }
        /// <summary>
        /// Returns only VehicleId and VehicleNo for every vehicle of the branch, unsorted and
        /// unfiltered by IsActive; the other Vehicle properties stay at their defaults.
        /// </summary>
        public IEnumerable<Vehicle> FillVehicleList(int BranchId)
        {
            return _dbContext.tblVehicles.Where(s => s.BranchId == BranchId).Select(s => new Vehicle
            {
                VehicleId = s.VehicleId,
                VehicleNo = s.VehicleNo,
            }).ToList();
        }
        /// <summary>
        /// Removes the row with this id and returns true after saving. If no row has the id, Find
        /// yields null, Remove throws, and the method returns false; a database error, such as a
        /// reference from another table, also ends in false.
        /// </summary>
        public bool DeleteVehicle(int VehicleId)
        {
            try
            {
                var removeVehicle = _dbContext.tblVehicles.Find(VehicleId);
                _dbContext.tblVehicles.Remove(removeVehicle);
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        #endregion
        /// <summary>
        /// disposing is true only when called from Dispose(), the only place the context is
        /// released here; with false the managed context is left alone. The flag is set either way
        /// so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this._dbContext.Dispose();
                }
            }

            this.disposed = true;
        }
        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime no finalizer needs to run for this object, since its resources are
            // already released.
            GC.SuppressFinalize(this);
        }
    }
}
