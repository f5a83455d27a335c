namespace DALRETRO.AppServices.SessionManagers
{
    /// <summary>
    /// A day of the month offered for a monthly reminder (SpecialProcedures.MonthlyRecurrenceOption
    /// stores the day).
    /// </summary>
    public class MonthlyRecurrenceOption
    {
        public string DisplayText { get; set; }

        public int DayValue { get; set; }
    }
}
