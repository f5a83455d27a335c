/*
 * Unit-type lookup holding only an id and a name.
 */
namespace DALRETRO.DAL.Entity
{
    public class tblUnitType
    {
        public int UnitTypeId { get; set; }
        public string UnitTypeName { get; set; }
    }
}
