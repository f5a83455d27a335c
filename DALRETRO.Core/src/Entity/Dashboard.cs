/*
 * Carries dashboard counts and per-status booking counts as plain data with no logic.
 */
namespace DALRETRO.Core.Entity
{
    /// <summary>
    /// The three Dashboard ints default to 0, so an unfilled instance shows zero counts.
    /// </summary>
    public class Dashboard
    {
        public int AllBookings
        {
            get;
            set;
        }
        public int NewRequest
        {
            get;
            set;
        }
        public int AllVehicle
        {
            get;
            set;
        }
    }

    /// <summary>
    /// BookingStatistics pairs a status string with its count; Status has no fixed set of values
    /// here.
    /// </summary>
    public class BookingStatistics
    {
        public string Status
        {
            get;
            set;
        }

        public int Count
        {
            get;
            set;
        }
    }
}
