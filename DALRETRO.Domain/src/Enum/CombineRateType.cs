namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Ставка / граф.5: Окончательный вариант
    /// </summary>
    public enum CombineRateType : byte
    {
        /// <summary>
        /// Backed by byte and starting at 1, so the default 0 matches no member.
        /// </summary>
        Alternative = 1,
        Сumulative = 2,
        Least = 3
    }
}
