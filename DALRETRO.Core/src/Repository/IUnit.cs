/*
 * Declares a disposable contract for branch-scoped units, plus unit-type and structure-unit reads
 * that take no branch.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;
    public interface IUnit : IDisposable
    {
        #region Unit
        bool AddUnit(Unit _Unit);
        bool UpdateUnit(Unit _Unit);
        Unit GetUnit(int UnitId);
        UnitList GetUnitList(string SearchText,int BranchId);
        /// <summary>
        /// Argument order is name, unit id, unit type id, branch id; all three ints can be swapped
        /// without a compile error.
        /// </summary>
        bool IsUniqueUnit(string UnitName,int UnitId,int UnitTypeId,int BranchId);
        bool DeleteUnit(int UnitId);
        DataTable UnitList_Download(string SearchText,int BranchId);
        IEnumerable<Unit> FillUnit(int BranchId);

        /// <summary>
        /// Takes no arguments and returns UnitType items, not Unit.
        /// </summary>
        IEnumerable<UnitType> FillUnitType();
        /// <summary>
        /// Takes no branch id, unlike FillUnit.
        /// </summary>
        IEnumerable<Unit> FillStructureUnit();
        #endregion
    }
}
