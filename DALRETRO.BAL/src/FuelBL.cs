/*
 * Passes fuel operations through to a FuelDL owned by each FuelBL instance, returning every IFuel
 * result unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class FuelBL
    {
        private IFuel _Fuel;

        public FuelBL()
        {
            this._Fuel = new FuelDL();
        }

        public bool AddFuel(Fuel _Fuels)
        {
            return _Fuel.AddFuel(_Fuels);
        }

        public bool UpdateFuel(Fuel _Fuels)
        {
            return _Fuel.UpdateFuel(_Fuels);
        }

        public Fuel GetFuel(int FuelId)
        {
            return _Fuel.GetFuel(FuelId);
        }

        public FuelList GetFuelList(string SearchText, int BranchId)
        {
            return _Fuel.GetFuelList(SearchText, BranchId);
        }

        /// <summary>
        /// The string parameter Fuel hides the Fuel type inside this method. It is forwarded with
        /// the fuel id and the branch id, and the data layer's bool is returned directly.
        /// </summary>
        public bool IsUniqueFuel(string Fuel, int FuelId, int BranchId)
        {
           return _Fuel.IsUniqueFuel(Fuel, FuelId, BranchId);
        }

        public bool DeleteFuel(int FuelId)
        {
            return _Fuel.DeleteFuel(FuelId);
        }

        public System.Data.DataTable FuelList_Download(string SearchText, int BranchId)
        {
            return _Fuel.FuelList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// A branch-only lookup returning IEnumerable&lt;Fuel&gt;, as opposed to the search-based
        /// FuelList from GetFuelList.
        /// </summary>
        public IEnumerable<Fuel> FillFuelList(int BranchId)
        {
            return _Fuel.FillFuelList(BranchId);
        }
    }
}
