namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Тип преференции
    /// </summary>
    public enum PreferenceKind
    {
        /// <summary>
        /// Пошлина
        /// </summary>
        Duty = 1,

        /// <summary>
        /// Акциз
        /// </summary>
        Excise = 2,

        /// <summary>
        /// НДС
        /// </summary>
        NDS = 3,

        /// <summary>
        /// Таможенный сбор (Сбор за таможенное оформление)
        /// </summary>
        Sbor = 4
    }
}
