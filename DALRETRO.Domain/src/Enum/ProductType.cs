namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Перечень типов товаров зависимостей документов товаров
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// Не задано
        /// </summary>
        None = 0,
        /// <summary>
        /// Общий товар
        /// </summary>
        TotalProduct = 1,
        /// <summary>
        /// Подтовар
        /// </summary>
        SubProduct = 2,
        /// <summary>
        /// Инвойс
        /// </summary>
        InvoiceProduct = 3,
        /// <summary>
        /// Простой товар
        /// </summary>
        SimpleProduct = 4,
        Complex = 5,
        Two = 6,
        Категоризированный = 7
    }
}
