/*
 * Keeps a DateTime's ticks but sets its Kind to Unspecified, so 10:00 Utc becomes 10:00
 * Unspecified and the clock time stays the same.
 */
using System;


namespace Sector.Cloud.Extensions
{
    public static class DateTimeExtension
    {
        public static DateTime ConvertDate(this DateTime value)
        {
            return new DateTime(value.Ticks, DateTimeKind.Unspecified);
        }
    }
}
