using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALRETRO.AppServices.PaymentsServices.Rates;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// The tariff rate attribute of the products of a specification.
    /// </summary>
    public static partial class Context
    {
        /// <summary>
        /// Sets each product's attribute of excise, recycling fee and VAT from the rates of its
        /// code on the date: three characters, one per payment in that order, "1" when the code has
        /// a non-zero rate of the payment (the excise of the regime's direction, the recycling fee
        /// of the catalog image, the VAT rate of the code), "0" when it has none.
        /// </summary>
        public static void CalcTariffRateAttribute(List<IPaymentProduct> products, GtdRegime regime, DateTime date, Guid documentId)
        {
            // No regime is passed on: the regime of the button only gives the direction, and the
            // attribute tells which rates the code has, whatever the regime collects.
            var rates = new RatesContextProducts(SessionManager).GetRatesProducts(products, null, date, documentId);
            var ndsRates = SessionManager.RatesService.GetNDSRates(date);
            var exciseType = regime != null && regime.Direction == 2 ? RateType.ExpExcise : RateType.ImpExise;

            var ropByCode = products.Select(p => p.TnvedCode ?? string.Empty).Distinct()
                .ToDictionary(code => code, code => Task.Run(() => SessionManager.RatesService.HasRop(new List<string> { code })).Result);

            foreach (var productRates in rates)
            {
                var product = productRates.Product;
                string code = product.TnvedCode ?? string.Empty;

                bool excise = productRates.Rates.GetRates(exciseType).Any(r => r.TaxAdvalor != 0 || r.TaxSpecific != 0);
                bool rop = ropByCode[code];
                decimal nds = ndsRates
                    .Where(r => string.IsNullOrEmpty(r.GroupeCode) || code.StartsWith(r.GroupeCode.Trim()))
                    .OrderByDescending(r => (r.GroupeCode ?? string.Empty).Trim().Length)
                    .Select(r => r.TaxAdvalor)
                    .FirstOrDefault();

                product.TariffRateAttribute = (excise ? "1" : "0") + (rop ? "1" : "0") + (nds != 0 ? "1" : "0");
            }
        }
    }
}
