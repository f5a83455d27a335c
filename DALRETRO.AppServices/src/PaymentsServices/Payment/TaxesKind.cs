namespace DALRETRO.AppServices.PaymentsServices.Payment
{
    /// <summary>
    /// Как складываются адвалорная и специфическая части комбинированной ставки (Rates.TaxSign)
    /// </summary>
    public enum TaxesKind : byte
    {
        /// <summary>
        /// Берется большая из частей
        /// </summary>
        MinMax = 1,

        /// <summary>
        /// Части суммируются
        /// </summary>
        Total = 2,

        /// <summary>
        /// Берется меньшая из частей
        /// </summary>
        Least = 3
    }
}
