namespace DALRETRO.AppServices.PaymentsServices.Payment
{
    /// <summary>
    /// Алгоритм распределения суммы платежа (таможенного сбора) по товарам
    /// </summary>
    public enum AllocationMode
    {
        None = 0,
        Evenly = 1,
        Cost = 2,
        Brutto = 3,
        Netto = 4,
        Quantity = 5
    }
}
