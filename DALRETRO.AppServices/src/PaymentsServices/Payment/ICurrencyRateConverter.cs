using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.AppServices.PaymentsServices.Payment
{
    /// <summary>
    /// Курс валюты к национальной валюте на дату расчета
    /// </summary>
    public interface ICurrencyRateConverter
    {
        decimal GetRateCoff(Currency currency);

        bool TryGetRateCoff(Currency currency, out decimal ratecoff, out string error);
    }
}
