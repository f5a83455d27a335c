using System;

namespace Sector.Registry.Extensions
{
    /// <summary>
    /// Month and year ends are the next period's start and act as exclusive bounds. The day end is
    /// an inclusive 23:59:59.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Дата начала дня
        /// </summary>
        public static DateTime BeginDay(this DateTime date)
        {
            // Keeps the input's DateTimeKind. The other helpers build new values with Kind
            // Unspecified.
            return date.Date;
        }
        /// <summary>
        /// Дата конца дня
        /// </summary>
        public static DateTime EndDay(this DateTime date)
        {
            // The fraction of a second is zero, so 23:59:59.500 lies after this bound.
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
        }
        /// <summary>
        /// Дата начала текущего месяца
        /// </summary>
        public static DateTime BeginMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }
        /// <summary>
        /// Дата конца текущего месяца
        /// </summary>
        public static DateTime EndMonth(this DateTime date)
        {
            // December rolls over to 1 January of the next year.
            return new DateTime(date.Month == 12 ? date.Year + 1 : date.Year, date.Month == 12 ? 1 : date.Month + 1, 1);
        }
        /// <summary>
        /// Дата начала текущего года
        /// </summary>
        public static DateTime BeginYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }
        /// <summary>
        /// Дата конца текущего года
        /// </summary>
        public static DateTime EndYear(this DateTime date)
        {
            return new DateTime(date.Year + 1, 1, 1);
        }
    }
}
