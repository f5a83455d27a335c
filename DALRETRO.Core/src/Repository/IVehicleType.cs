/*
 * Declares a disposable contract for branch-scoped vehicle types, covering bool-returning writes,
 * text search, a uniqueness check, deletion, DataTable export and a pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IVehicleType : IDisposable
    {
        bool AddVehicleType(VehicleType _vehicleType);
        bool UpdateVehicleType(VehicleType _vehicleType);
        VehicleType GetVehicleType(int VehicleTypeId);
        VehicleTypeList GetVehicleTypeList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, type id, branch id; the ints can be swapped without a compile
        /// error.
        /// </summary>
        bool IsUniqueVehicleType(string VehicleType, int VehicleTypeId, int BranchId);
        bool DeleteVehicleType(int VehicleTypeId);
        DataTable VehicleTypeList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Lacks the List suffix but returns a sequence of VehicleType for one branch.
        /// </summary>
        IEnumerable<VehicleType> FillVehicleType(int BranchId);
    }
}
