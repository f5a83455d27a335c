using System;

namespace DALRETRO.Infrastructure.Import.DataConverter
{
    public static class DecimalExtensions
    {
        /// <summary>Rounds to the given decimals (half away from zero) and drops trailing zeros: 1.500 gives 1.5.</summary>
        public static decimal RoundNormalize(this decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero) / 1.000000000000000000000000000000000m;
        }
    }
}
