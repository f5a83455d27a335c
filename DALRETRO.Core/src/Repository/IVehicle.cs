/*
 * Declares a disposable contract for branch-scoped vehicles, covering bool-returning writes, text
 * search, a vehicle-number uniqueness check, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IVehicle : IDisposable
    {
        #region Vehicle
        bool AddVehicle(Vehicle _Vehicle);
        bool UpdateVehicle(Vehicle _Vehicle);
        Vehicle GetVehicle(int VehicleId);
        VehicleList GetVehicleList(string SearchText, int BranchId);
        /// <summary>
        /// Checks by vehicle number; argument order is number, vehicle id, branch id, and the two
        /// ints can be swapped silently.
        /// </summary>
        bool IsUniqueVehicleNo(string VehicleNo, int VehicleId, int BranchId);
        bool DeleteVehicle(int VehicleId);
        DataTable VehicleList_Download(string SearchText, int BranchId);
        IEnumerable<Vehicle>FillVehicleList(int BranchId);
        #endregion
    }
}
