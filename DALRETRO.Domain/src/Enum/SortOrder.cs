namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Порядок сортировки
    /// </summary>
    public enum SortOrder
    { 
        /// <summary>
        /// Прямая
        /// </summary>
        Ascending = 0,
        /// <summary>
        /// Обратная
        /// </summary>
        Descending = 1
    }
}
