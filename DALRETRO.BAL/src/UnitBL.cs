/*
 * Relays unit operations to a UnitDL through IUnit, returning results unchanged. Alongside the
 * usual CRUD, list and download calls, it exposes a branch-filtered unit fill and two fills that
 * take no arguments: one for unit types and one for structure units. The instance holds only the
 * data-layer reference.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class UnitBL
    {

        IUnit unit;
        public UnitBL()
        {
            // Created per instance; callers cannot substitute another IUnit.
            unit = new UnitDL();
        }

        public bool AddUnit(Unit _Unit)
        {
            return unit.AddUnit(_Unit);
        }

        public bool UpdateUnit(Unit _Unit)
        {
            return unit.UpdateUnit(_Unit);
        }

        public Unit GetUnit(int UnitId)
        {
            return unit.GetUnit(UnitId);
        }

        public UnitList GetUnitList(string SearchText, int BranchId)
        {
            return unit.GetUnitList(SearchText, BranchId);
        }

        /// <summary>
        /// Three ints follow the name: unit id, unit type id, branch. Any two can be swapped
        /// without a compile error, so keep this order exactly.
        /// </summary>
        public bool IsUniqueUnit(string UnitName, int UnitId, int UnitTypeId, int BranchId)
        {
            return unit.IsUniqueUnit(UnitName, UnitId, UnitTypeId, BranchId);

        }
        public bool DeleteUnit(int UnitId)
        {
            return unit.DeleteUnit(UnitId);
        }

        public DataTable UnitList_Download(string SearchText, int BranchId)
        {
            return unit.UnitList_Download(SearchText, BranchId);
        }

        public IEnumerable<Unit> FillUnit(int BranchId)
        {
            return unit.FillUnit(BranchId);
        }
        /// <summary>
        /// No branch or search argument; returns UnitType entities, not Unit.
        /// </summary>
        public IEnumerable<UnitType> FillUnitType()
        {
            return unit.FillUnitType();
        }

        /// <summary>
        /// Also argument-free, unlike FillUnit, which filters by branch.
        /// </summary>
        public IEnumerable<Unit> FillStructureUnit()
        {
            return unit.FillStructureUnit();
        }
    }
}
