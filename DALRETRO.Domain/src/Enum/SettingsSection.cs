namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Разделы настроек
    /// </summary>
    public enum SettingsSection
    {
        /// <summary>
        /// Раздел "Уведомления"
        /// </summary>
        NoticeSection = 1,

        /// <summary>
        /// Раздел "Советы"
        /// </summary>
        TipsSection = 2,

        /// <summary>
        /// Раздел "ДТ"
        /// </summary>
        FileDTSettings = 3,

        /// <summary>
        /// Раздел "Основные настройки"
        /// </summary>
        MainSettings = 4,

        /// <summary>
        /// Раздел "Специальные процедуры"
        /// </summary>
        SpecialProcedures = 5,

        /// <summary>
        /// Раздел "Настройки Складского учета"
        /// </summary>
        VskladSettings = 6,

        /// <summary>
        /// Раздел "Настройки Оптимизация базы данных"
        /// </summary>
        DbOptimizationSettings = 7,
    }
}
