namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Статусы синхронизации
    /// </summary>
    public enum SyncStatus
    {
        /// <summary>
        /// Локальная база
        /// </summary>
        Local = 0,
        /// <summary>
        /// База в облаке
        /// </summary>
        Cloud = 1,
        /// <summary>
        /// Базы синхронизированы
        /// </summary>
        Sync = 2,
        /// <summary>
        /// Базы не синхронизированы
        /// </summary>
        NotSync = 3
    }
}
