/*
 * Rounds decimals half away from zero and strips trailing zeros; the nullable overload passes null
 * straight through and otherwise calls the plain one.
 */
using System;

namespace DALRETRO.Core
{
    /// <summary>
    /// Decimal helpers: Normalize drops trailing zeros (12.500 becomes 12.5) and keeps the value.
    /// </summary>
    public static class DecimalExtensions
    {
        public static decimal Normalize(this decimal value)
        {
            return value / 1.000000000000000000000000000000000m;
        }

        public static decimal RoundNormalize(this decimal value, int decimals)
        {
            // Rounding runs first: 2.4951 at 2 decimals rounds to 2.50, and Normalize then turns
            // that into 2.5.
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero).Normalize();
        }

        public static decimal? RoundNormalize(this decimal? value, int decimals)
        {
            return value.HasValue ? value.Value.RoundNormalize(decimals) : (decimal?)null;
        }
    }
}
