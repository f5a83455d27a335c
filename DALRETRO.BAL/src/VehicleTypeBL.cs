/*
 * Relays vehicle type operations to a VehicleTypeDL through IVehicleType, passing arguments on and
 * returning results without change. One data-layer reference is created per instance. List and
 * download filter by search text and branch; the fill method filters by branch alone. No checks or
 * exception handling are added.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class VehicleTypeBL
    {
        IVehicleType _vehicleType;
        public VehicleTypeBL()
        {
            // Hard-wired here; callers cannot provide a different IVehicleType.
            _vehicleType = new VehicleTypeDL();
        }

        public bool AddVehicleType(VehicleType _vehicleTypes)
        {
            return _vehicleType.AddVehicleType(_vehicleTypes);
        }

        public bool UpdateVehicleType(VehicleType _vehicleTypes)
        {
            return _vehicleType.UpdateVehicleType(_vehicleTypes);
        }

        public VehicleType GetVehicleType(int VehicleTypeId)
        {
            return _vehicleType.GetVehicleType(VehicleTypeId);
        }

        public VehicleTypeList GetVehicleTypeList(string SearchText, int BranchId)
        {
            return _vehicleType.GetVehicleTypeList(SearchText, BranchId);
        }

        /// <summary>
        /// The parameter named VehicleType shadows the entity type name within this method.
        /// Arguments go on as name, own id, branch, and the ints can be swapped without a compile
        /// error.
        /// </summary>
        public bool IsUniqueVehicleType(string VehicleType, int VehicleTypeId,int BranchId)
        {
            return _vehicleType.IsUniqueVehicleType(VehicleType, VehicleTypeId,BranchId);

        }
        public bool DeleteVehicleType(int VehicleTypeId)
        {
            return _vehicleType.DeleteVehicleType(VehicleTypeId);
        }

        /// <summary>
        /// Same filters as GetVehicleTypeList, but returned as a DataTable instead of the
        /// VehicleTypeList entity.
        /// </summary>
        public DataTable VehicleTypeList_Download(string SearchText, int BranchId)
        {
            return _vehicleType.VehicleTypeList_Download(SearchText, BranchId);
        }
        /// <summary>
        /// Branch-only sequence with no search text, returned as VehicleTypeDL gives it.
        /// </summary>
        public IEnumerable<VehicleType> FillVehicleType(int BranchId)
        {
            return _vehicleType.FillVehicleType( BranchId);
        }
    }
}
