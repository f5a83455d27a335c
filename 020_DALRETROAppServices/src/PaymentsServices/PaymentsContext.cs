using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.AppServices.PaymentsServices.Rates;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.PaymentsServices
{
    /// <summary>
    /// Расчет таможенных платежей по товарам документа: ставки из образа справочников,
    /// строка на товар и строка итогов
    /// </summary>
    public class PaymentsContext
    {
        private readonly SessionManager session;

        public PaymentsContext(SessionManager session)
        {
            this.session = session;
        }

        public IEnumerable<BaseProductPayments> GetPayments(List<IPaymentProduct> products, IRegime regime, DateTime date, Guid documentId,
            IRateSelector rateSelector, ICurrencyRateConverter converter, decimal transportRateUSD,
            List<ParameterType> parametersForRecalculationWithValueOfZero, bool isFAC, bool isZeroCustoms)
        {
            var rates = new RatesContextProducts(session).GetRatesProducts(products, regime?.GtdRegime, date, documentId);
            var ndsRates = session.RatesService.GetNDSRates(date);

            var result = new List<BaseProductPayments>(products.Count + 1);
            foreach (var productRates in rates)
            {
                var ndsRate = ndsRates
                    .Where(r => string.IsNullOrEmpty(r.GroupeCode) || (productRates.Product.TnvedCode ?? string.Empty).StartsWith(r.GroupeCode.Trim()))
                    .OrderByDescending(r => (r.GroupeCode ?? string.Empty).Trim().Length)
                    .Select(r => r.TaxAdvalor)
                    .FirstOrDefault();
                var payments = new ProductPayments(ndsRate, productRates.Product, rateSelector, productRates.Rates, converter, regime,
                    parametersForRecalculationWithValueOfZero);
                payments.CalcAll();
                result.Add(payments);
            }
            result.Add(new TotalProductPayments(result.ToList()));
            return result;
        }
    }
}
