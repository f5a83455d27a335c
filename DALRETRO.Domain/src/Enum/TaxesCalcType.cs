namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Перечень вариантов расчета кэша по налогам и платежам
    /// </summary>
    public enum TaxesCalcType
    {
        /// <summary>
        /// Не задано
        /// </summary>
        None = 0,

        /// <summary>
        /// По нименьшей
        /// </summary>
        Min = 1,

        /// <summary>
        /// По наибольшей
        /// </summary>
        Max = 2,

        /// <summary>
        /// По сумме
        /// </summary>
        Sum = 3
    }
}
