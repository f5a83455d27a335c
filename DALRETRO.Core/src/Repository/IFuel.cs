/*
 * Declares a disposable contract for branch-scoped fuel records, with bool-returning writes, text
 * search, DataTable export and a branch pick list.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;

    public interface IFuel : IDisposable
    {
        #region Fuel
        bool AddFuel(Fuel _Fuel);
        bool UpdateFuel(Fuel _Fuel);
        Fuel GetFuel(int FuelId);
        FuelList GetFuelList(string SearchText, int BranchId);
        /// <summary>
        /// Argument order is name, fuel id, branch id; both ints can be swapped without a compile
        /// error.
        /// </summary>
        bool IsUniqueFuel(string Fuel, int FuelId, int BranchId);
        bool DeleteFuel(int FuelId);
        DataTable FuelList_Download(string SearchText, int BranchId);
        IEnumerable<Fuel> FillFuelList(int BranchId);
        #endregion
    }
}
