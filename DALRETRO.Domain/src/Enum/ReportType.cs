namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Перечень типов отчетов
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// Распечатка ДТ
        /// </summary>
        FormatDT = 1,
        /// <summary>
        /// Номектатура
        /// </summary>
        Nomenclature = 2,
        /// <summary>
        /// ТРАНСПОРТНЫЕ СРЕДСТВА
        /// </summary>
        GoodsTS = 3,
        /// <summary>
        /// НОМЕНКЛАТУРА. ДОКУМЕНТЫ
        /// </summary>
        MomenclatureDocument = 4,
        /// <summary>
        /// Приходный инвойс
        /// </summary>
        PurchaseInvoice = 5,
        /// <summary>
        /// Расходный инвойс
        /// </summary>
        ExpenseInvoice = 6,
        /// <summary>
        /// Счет-фактура
        /// </summary>
        PurchaseInvoicePT = 7,
        /// <summary>
        /// Свод справок о стоимости
        /// </summary>
        FSReceipt = 8,
        /// <summary>
        /// Отчет по списании
        /// </summary>
        FSExpense = 9,
        /// <summary>
        /// Экспресс-накладная ф.ДТ1
        /// </summary>
        ExpressDT1 = 10,
        /// <summary>
        /// Экспресс-накладная ф.ДТ2
        /// </summary>
        ExpressDT2 = 11,
        /// <summary>
        /// Свод по транзитной ДТ
        /// </summary>
        VskladGTD = 12,

        /// <summary>
        /// Свод документов на списание (Keden Transit)
        /// </summary>
        FormatDTKedenTransit = 13,

        None = 0,
    }
}
