namespace DALRETRO.Domain.Enums
{
    /// <summary>
    /// Способ распределения суммы дополнительных затрат (или количества мест) по товарам
    /// </summary>
    public enum AllocateAdditionalExpensesMode
    {
        /// <summary>
        /// Пропорционально фактурной стоимости
        /// </summary>
        InvoiceCost = 0,

        /// <summary>
        /// Пропорционально весу нетто
        /// </summary>
        Netto = 1,

        /// <summary>
        /// Пропорционально весу брутто
        /// </summary>
        Brutto = 2,

        /// <summary>
        /// По описанию мест (только для количества мест)
        /// </summary>
        Description = 3,
    }
}
