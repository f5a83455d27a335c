/*
 * Pairs a unit type id with its name as one record.
 */
namespace DALRETRO.Core.Entity
{
    public class UnitType
    {
        public int UnitTypeId { get; set; }
        public string UnitTypeName { get; set; }
    }
}
