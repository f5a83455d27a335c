namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Перечень вариантов расчета платежей
    /// </summary>
    public enum RateCalcType
    {
        /// <summary>
        /// Не задано
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Ad Valorem
        /// </summary>
        Advalor = 1,

        /// <summary>
        /// Специфические
        /// </summary>
        Specific = 2,

        /// <summary>
        /// Комбинированные
        /// </summary>
        Combine = 3
    }
}
