/*
 * Finds payment rates for a list of document products with one bulk request by TNVED code, then
 * sorts each product's rates into a RateSummaryInfo. GetRatesProducts gives every product a fresh
 * correlation ID and sends them all to the session's rates service. It loads the country lists and
 * resolutions once, then walks the products in order, keeping a rate that has a country list only
 * when the product's country is on it. RatesContext supplies the resolution set and the row
 * conversion used to build each RateInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cat.Desktop.SDK.Enums;
using Cat.Desktop.SDK.Models;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.AppServices.PaymentsServices.Rates
{
    /// <summary>
    /// Ставки товара, разложенные по видам платежей
    /// </summary>
    public class RateProductInfo
    {
        public RateProductInfo(IPaymentProduct product, RateSummaryInfo rates)
        {
            Product = product;
            Rates = rates;
        }

        public IPaymentProduct Product { get; }

        public RateSummaryInfo Rates { get; }
    }

    /// <summary>
    /// Ставки для товаров документа одним запросом к образу справочников
    /// </summary>
    public class RatesContextProducts
    {
        /// <summary>
        /// Страна, постановления которой применяются (как в GoodsInfo.ProductInfoBuilder)
        /// </summary>
        internal static readonly Guid WorkCountryId = Guid.Parse("CB260BDC-9CC0-46CC-87B6-756EC8FC43F9");

        private readonly SessionManager session;

        public RatesContextProducts(SessionManager session)
        {
            this.session = session;
        }

        /// <summary>
        /// По строке на товар, в порядке товаров. Ставки с перечнем стран (антидемпинговые и т.п.)
        /// остаются только для товаров из этих стран.
        /// </summary>
        public List<RateProductInfo> GetRatesProducts(List<IPaymentProduct> products, GtdRegime regime, DateTime date, Guid documentId)
        {
            // A new correlation ID per product keeps two products with the same code apart in the
            // answer; a null code is sent as an empty string.
            var keys = products.Select(p => (correlationId: Guid.NewGuid(), tnvedCode: p.TnvedCode ?? string.Empty)).ToList();
            var found = session.RatesService.GetRatesByTnved(new RateByTnvedRequest
            {
                Keys = keys,
                Date = date,
                QueryType = RateByTnvedQueryType.General,
                DocumentID = documentId,
                CountryId = WorkCountryId
            });
            var countriesIn = session.RatesService.GetRatesCountryIn().ToLookup(r => r.RateID, r => r.CountryID);
            var resolutions = new RatesContext(session).GetResolutions();

            var result = new List<RateProductInfo>(products.Count);
            for (int i = 0; i < products.Count; i++)
            {
                var product = products[i];
                var summary = new RateSummaryInfo();
                // Found entries are matched back to this product by correlation ID and taken in
                // rate ID order, so the summary receives its rates in a stable order.
                foreach (var pair in found.Where(f => f.Key.correlationId == keys[i].correlationId).OrderBy(f => f.Key.rateId))
                {
                    foreach (var rate in pair.Value)
                    {
                        // Unlike RatesContext.GetRates, a product with no country drops every rate
                        // that has a country list.
                        if (countriesIn.Contains(rate.Id) && (product.Country == null || !countriesIn[rate.Id].Contains(product.Country.ID)))
                            continue;
                        summary.AddRate(new RateInfo(RatesContext.ToRates(rate), session, resolutions), regime);
                    }
                }
                result.Add(new RateProductInfo(product, summary));
            }
            return result;
        }
    }
}
