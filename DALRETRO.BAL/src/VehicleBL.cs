/*
 * Relays vehicle operations to a VehicleDL through IVehicle and returns each result untouched.
 * Uniqueness is checked on the vehicle number. The list, download and fill methods share the
 * branch filter, and the first two also take search text. No argument checks are done here.
 */
using System.Collections.Generic;
using System.Data;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;

namespace DALRETRO.BAL
{
    public class VehicleBL
    {
        IVehicle _Vehicle;
        public VehicleBL()
        {
            // Each VehicleBL builds its own VehicleDL; there is no constructor taking an IVehicle.
            _Vehicle = new VehicleDL();
        }

        public bool AddVehicle(Vehicle _Vehicles)
        {
            return _Vehicle.AddVehicle(_Vehicles);
        }

        public bool UpdateVehicle(Vehicle _Vehicles)
        {
            return _Vehicle.UpdateVehicle(_Vehicles);
        }

        public Vehicle GetVehicle(int VehicleId)
        {
            return _Vehicle.GetVehicle(VehicleId);
        }

        public VehicleList GetVehicleList(string SearchText, int BranchId)
        {
            return _Vehicle.GetVehicleList(SearchText, BranchId);
        }

        /// <summary>
        /// Vehicle number, vehicle id, branch, in that order; the ints can be swapped without a
        /// compile error.
        /// </summary>
        public bool IsUniqueVehicleNo(string VehicleNo, int VehicleId, int BranchId)
        {
            return _Vehicle.IsUniqueVehicleNo(VehicleNo, VehicleId, BranchId);

        }
        public bool DeleteVehicle(int VehicleId)
        {
            return _Vehicle.DeleteVehicle(VehicleId);
        }

        /// <summary>
        /// The fully qualified System.Data.DataTable is the same type as DataTable in the other
        /// download methods.
        /// </summary>
        public System.Data.DataTable VehicleList_Download(string SearchText, int BranchId)
        {
            return _Vehicle.VehicleList_Download(SearchText, BranchId);
        }
        /// <summary>
        /// Branch-only sequence with no search text.
        /// </summary>
        public IEnumerable<Vehicle> FillVehicleList(int BranchId)
        {
            return _Vehicle.FillVehicleList(BranchId);
        }
    }
}
