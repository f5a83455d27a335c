/*
 * Holds one checklist item for a booking, with one proper flag and a second flag for the return.
 */
namespace DALRETRO.Core.Entity
{
    public class VehicleReturnCheckList
    {
        public int BookingId { get; set; }
        public int CheckListItemId { get; set; }
        public string ItemName { get; set; }
        public bool IsProper { get; set; }
        public bool IsProperInReturn { get; set; }
    }
}
