/*
 * Turns a currency into a coefficient against the base currency, for the date given in the
 * constructor. The base currency gives 1. Any other currency is looked up through the connector of
 * the currency-rate library. TryGetRateCoff reports failures as text; GetRateCoff throws that text
 * as an exception. Dispose releases the library's interface object, so the converter must not be
 * used afterwards.
 */
using System;
using CurrencyExtension;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.AppServices.Utils;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Payments
{
    /// <summary>
    /// Курс валюты к национальной валюте на дату расчета платежей из библиотеки курсов валют
    /// (BaseQty / ForeignQty; для национальной валюты — 1).
    /// </summary>
    public class CurrencyRateConverter : ICurrencyRateConverter, IDisposable
    {
        private readonly DateTime date;
        private readonly CurrencyInterface currencyInterface = new CurrencyInterface();

        public CurrencyRateConverter(DateTime date)
        {
            this.date = date;
        }

        public decimal GetRateCoff(Currency currency)
        {
            if (!TryGetRateCoff(currency, out decimal ratecoff, out string error))
                throw new Exception(error);
            return ratecoff;
        }

        public bool TryGetRateCoff(Currency currency, out decimal ratecoff, out string error)
        {
            ratecoff = 0;
            error = null;
            if (currency == null)
            {
                error = "Не указана валюта.";
                return false;
            }

            var baseCode = Context.BaseCurrencyCode;
            // Alpha3 is compared to the base code exactly, so case matters.
            if (currency.Alpha3 == baseCode)
            {
                ratecoff = 1;
                return true;
            }

            // A connector is requested on every call. A null connector means the library is
            // unavailable.
            var connector = currencyInterface.GetCurrencyConnector();
            if (connector == null)
            {
                error = "Библиотека курсов валют не найдена.";
                return false;
            }

            CurrencyRate rate;
            try
            {
                rate = connector.CurrencyRate(date, baseCode, currency.Alpha3);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }

            // A missing rate and a rate with BaseQty 0 are both reported as no rate for that date.
            if (rate == null || rate.BaseQty == 0)
            {
                error = $"Нет курса валюты {currency.Alpha3} на {date:dd.MM.yyyy}.";
                return false;
            }

            // The coefficient is base units per one foreign unit. BaseQty 9000 and ForeignQty 100
            // give 90. A ForeignQty of 0 counts as 1.
            ratecoff = (decimal)rate.BaseQty / (rate.ForeignQty != 0 ? rate.ForeignQty : 1);
            return true;
        }

        public void Dispose()
        {
            currencyInterface.Dispose();
        }
    }
}
