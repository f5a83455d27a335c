/*
 * Holds one booklet leaf for a booking: the booklet id and number, the leaf number, and allotted
 * and used flags.
 */
namespace DALRETRO.Core.Entity
{
    public class VehicleReturnBookletDetail
    {
        public int BookingId { get; set; }
        public int BookletId { get; set; }
        public string BookletNo { get; set; }
        public int BookletLeafNo { get; set; }
        public bool IsAlloted { get; set; }
        public bool IsUsed { get; set; }
    }
}
