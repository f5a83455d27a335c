/*
 * Checks the tax payment calculation by building a test product, a Rates record and a RateInfo,
 * then running CalcPayment with a fake currency converter and comparing its Sum with a
 * hand-computed figure. Each test fetches country, currency and unit catalog entries through the
 * BaseDbTest Session, passes an empty set of government resolutions to RateInfo, and reads Sum
 * after Calc. The fake converter answers rate lookups from an in-memory list. The two fake rate
 * selectors stand in for rate choice: one always takes the first rate, the other delegates to a
 * function the test supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.CurrencyRates;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Rates;
using DALRETRO.Tests;
using DALRETRO.Tests.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.PaymentsTest
{
    using Rates = DALRETRO.Domain.Models.Rates.Rates;

    /// <summary>
    /// Test-side shape of a rate choice: it receives only the candidate list, reports the pick
    /// through the out parameter, and returns whether a choice was made.
    /// </summary>
    public delegate bool SelectOneRate(List<RateInfo> rates, out RateInfo selectedItem);
    
    /// <summary>
    /// Answers GetRateCoff from the public Rates list, so a test fills Rates with CurrencyRateView
    /// entries keyed by CurrencyID before use; nothing is read from the database.
    /// </summary>
    class FakeCurrencyRateConverter : ICurrencyRateConverter
    {
        public List<CurrencyRateView> Rates { get; set; }


        public FakeCurrencyRateConverter()
        {
            // Starts empty, so any lookup made before entries are added fails.
            Rates = new List<CurrencyRateView>();
        }

        public decimal GetRateCoff(Currency currency)
        {
            
               // SingleOrDefault throws InvalidOperationException when two entries share a
               // CurrencyID, and returns null when none match, which the next check turns into an
               // Exception.
               var cv =  Rates.SingleOrDefault(e => e.CurrencyID == currency.ID);
                if (cv == null)
                    throw new Exception("FakeCurrencyRateConverter.Cant find Rate!");

                return cv.Rate;
        }

        /// <summary>
        /// Wraps GetRateCoff so that both the missing-rate Exception and a duplicate-entry error
        /// become a false return carrying the exception message, with ratecoff set to 0; on
        /// success, error is the empty string.
        /// </summary>
        public bool TryGetRateCoff(Currency currency, out decimal ratecoff, out string error)
        {
            try
            {
                ratecoff = GetRateCoff(currency);
                error = string.Empty;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                ratecoff = 0;
                return false;
            }
        }


    }

    /// <summary>
    /// Always picks the first candidate and never asks for an interactive choice.
    /// </summary>
    class FakeRateSelectorZero : IRateSelector
    {
        #region Implementation of IRateSelector

        public bool SelectOneRate(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate,
            out RateInfo selectedrate)
        {
            // An empty list throws ArgumentOutOfRangeException here instead of returning false.
            selectedrate = rates[0];
            return true;
        }

        public bool NeedInteractive(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate)
        {
            return false;
        }

        public void ClearSaved()
        {
            throw new NotImplementedException();
        }

        #endregion

        }
    /// <summary>
    /// Hands rate choice to a SelectOneRate delegate supplied by the test; product and currentRate
    /// are dropped, so the delegate sees only the candidate list.
    /// </summary>
    class FakeRateSelector : IRateSelector
    {
      
        private readonly SelectOneRate selectOneRateDelegate;

        public FakeRateSelector(SelectOneRate selectOneRateDelegate)
        {
            this.selectOneRateDelegate = selectOneRateDelegate;
        }

        public bool SelectOneRate(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate, out RateInfo selectedrate)
        {
            // The delegate's return value and out value pass straight through to the caller.
            return selectOneRateDelegate(rates, out selectedrate);
        }

        public bool NeedInteractive(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate)
        {
            // Returning false means this selector never requires an interactive choice.
            return false;
        }

        public void ClearSaved()
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Every test uses the same converter figures, and each expected Sum fits 151.51 per USD and
    /// 203.45 per EUR; the traces below use that reading.
    /// </summary>
    [TestClass]
    public class CalcPaymentTest : BaseDbTest
    {
      

        /// <summary>
        /// Тест для адвалорных платежей
        /// </summary>
        [TestMethod]
        public void CalcPayment_AdvalorCalc()
        {
            //делаем тестовый товар 
            var taxctry = Session.Catalogs.Country.GetByCode("004");
            var cur = Session.Catalogs.Currency.GetByAlpha3Code("USD");

            var product = TestDomainHelper.CreateProduct(1, "2208201400", taxctry, 2000, cur);

            var rates = new Rates()
            {
                RateID = 1,
                TaxAdvalor = 10.000M
            };
            var reardocs = Enumerable.Empty<GovermentResolutions>().AsQueryable();

            // Every test builds RateInfo from the Rates record, the session and an empty
            // resolution set, so expected sums come from the Rates values alone.
            var ratereos = new RateInfo(rates, Session, reardocs);

            //делаем фэктовый конвертер валюты

            var converter = PaymentHelper.GetFakeConverter(Session, 151.51M, 203.45M);

            // будем обсчитывать платеж для этой ставки

            var payCalc = new CalcPayment(product, ratereos, converter);

            var result = payCalc.Calc();

            Assert.IsTrue(result,"Расчет не удался!");
            var sum = payCalc.Sum;

            // 30302.00 = 2000 × 10% × 151.51, which is the advalorem rate applied to 2000 and
            // converted at the USD figure.
            Assert.AreEqual(30302.00M, sum, "Неверно рассчиталась сумма!");
        }

        /// <summary>
        /// Тест для специфических платежей
        /// </summary>
        [TestMethod]
        public void CalcPayment_SpecificCalc()
        {
            const int qty = 20;

            const int taxbase = 10;

            var taxctry = Session.Catalogs.Country.GetByCode("004");
            var usd = Session.Catalogs.Currency.GetByAlpha3Code("USD");

            var eur = Session.Catalogs.Currency.GetByAlpha3Code("EUR");
            var unit = Session.Catalogs.Unit.GetByCode("112");
            // тестовый товар, с единицей веса
            var product = TestDomainHelper.CreateProduct(1, "2208201400", taxctry, 10M, usd);
            product.Unit = unit;
            product.QtyTransp = qty;

            var rates = new Rates()
            {
                RateID = 1,
                TaxSpecific = 2.000M,
                TaxCurrencyID = eur.ID,
                TaxBase = taxbase,
                TaxUnitID = unit.ID
                

            };

            var reardocs = Enumerable.Empty<GovermentResolutions>().AsQueryable();

            var ratereos = new RateInfo(rates, Session, reardocs);

            //делаем фэктовый конвертер валюты

            var converter = PaymentHelper.GetFakeConverter(Session, 151.51M, 203.45M);

            // будем обсчитывать платеж для этой ставки

            var payCalc = new CalcPayment(product, ratereos, converter);

            var result = payCalc.Calc();
            // Sum is read before the result check, so a failed Calc still reaches the first Assert
            // with its message.
            var sum = payCalc.Sum;
            Assert.IsTrue(result, "Расчет не удался!");
            // 813.80 = 20 / 10 × 2 EUR × 203.45, which is the specific rate charged per TaxBase
            // units of quantity and converted at the EUR figure.
            Assert.AreEqual(813.80M, sum, "Неверно рассчиталась сумма!");
         
        }

        [TestMethod]
        public void CalcPayment_SpecificCalc2()
        {
            const int qty = 2000;

            const int taxbase = 1000;

            var taxctry = Session.Catalogs.Country.GetByCode("004");
            var usd = Session.Catalogs.Currency.GetByAlpha3Code("USD");
          
            var unit = Session.Catalogs.Unit.GetByCode("796");
            // тестовый товар, с единицей веса
            var product = TestDomainHelper.CreateProduct(1, "2208201400", taxctry, 10M, usd);
            product.Unit = unit;
            product.QtyTransp = qty;

            var rates = new Rates
            {
                RateID = 1,
                TaxSpecific = 20.000m,
                TaxCurrencyID = usd.ID,
                TaxBase = taxbase,
                TaxUnitID = unit.ID


            };

            var reardocs = Enumerable.Empty<GovermentResolutions>().AsQueryable();

            var ratereos = new RateInfo(rates, Session, reardocs);

            //делаем фэктовый конвертер валюты

            var converter = PaymentHelper.GetFakeConverter(Session, 151.51M, 203.45M);

            // будем обсчитывать платеж для этой ставки

            var payCalc = new CalcPayment(product, ratereos, converter);

            var result = payCalc.Calc();
            var sum = payCalc.Sum;
            Assert.IsTrue(result, "Расчет не удался!");
            // 6060.4 = 2000 / 1000 × 20 USD × 151.51; here the rate currency is USD, so the USD
            // figure applies.
            Assert.AreEqual(6060.4m, sum, "Неверно рассчиталась сумма!");

        }

        [TestMethod]
        public void CalcPayment_CombineCalc_AlterAdvalorWin()
        {
            const int qty = 20;

            const int taxbase = 1;


            var taxctry = Session.Catalogs.Country.GetByCode("004");
            var usd = Session.Catalogs.Currency.GetByAlpha3Code("USD");

            var eur = Session.Catalogs.Currency.GetByAlpha3Code("EUR");
            var unit = Session.Catalogs.Unit.GetByCode("112");

            var product = TestDomainHelper.CreateProduct(1, "2208201400", taxctry, 1000M, usd);
            product.Unit = unit;
            product.QtyTransp = qty;

            // Both an advalorem part and a specific part are set, and TaxSign decides how the two
            // combine.
            var rates = new Rates()
            {
                RateID = 1,
                TaxAdvalor = 10.000M,
                TaxSign = (byte)TaxesKind.MinMax,
                TaxSpecific = 2.000M,
                TaxCurrencyID = eur.ID,
                TaxBase = taxbase,
                TaxUnitID = unit.ID


            };
           
            var reardocs = Enumerable.Empty<GovermentResolutions>().AsQueryable();

            var ratereos = new RateInfo(rates, Session, reardocs);

            //делаем фэктовый конвертер валюты

            var converter = PaymentHelper.GetFakeConverter(Session, 151.51M, 203.45M);

            // будем обсчитывать платеж для этой ставки

            var payCalc = new CalcPayment(product, ratereos, converter);

            var result = payCalc.Calc();
            var sum = payCalc.Sum;
            Assert.IsTrue(result, "Расчет не удался!");
            // With TaxesKind.MinMax the larger part wins: the advalorem part, 1000 × 10% × 151.51
            // = 15151.00, beats the specific part, 20 / 1 × 2 EUR × 203.45 = 8138.00.
            Assert.AreEqual(15151.00M, sum, "Неверно рассчиталась сумма!");
        }


        [TestMethod]
        public void CalcPayment_CombineCalc_Alter_SpecificWin()
        {
            const int qty = 200;

            const int taxbase = 1;


            var taxctry = Session.Catalogs.Country.GetByCode("004");
            var usd = Session.Catalogs.Currency.GetByAlpha3Code("USD");
          
            var unit = Session.Catalogs.Unit.GetByCode("112");

            var product = TestDomainHelper.CreateProduct(1, "2208201400", taxctry, 100m, usd);
            product.Unit = unit;
            product.QtyTransp = qty;

            var rates = new Rates()
            {
                RateID = 1,
                TaxAdvalor = 5.000m,
                TaxSign = (byte)TaxesKind.MinMax,
                TaxSpecific = 50.00m,
                TaxCurrencyID = usd.ID,
                TaxBase = taxbase,
                TaxUnitID = unit.ID


            };

            var reardocs = Enumerable.Empty<GovermentResolutions>().AsQueryable();

            var ratereos = new RateInfo(rates, Session, reardocs);

            //делаем фэктовый конвертер валюты

            var converter = PaymentHelper.GetFakeConverter(Session, 151.51M, 203.45M);

            // будем обсчитывать платеж для этой ставки

            var payCalc = new CalcPayment(product, ratereos, converter);

            var result = payCalc.Calc();
            var sum = payCalc.Sum;
            Assert.IsTrue(result, "Расчет не удался!");
            // The specific part, 200 / 1 × 50 USD × 151.51 = 1515100.00, beats the advalorem part,
            // 100 × 5% × 151.51 = 757.55, so MinMax yields the specific part.
            Assert.AreEqual(1515100.00m, sum, "Неверно рассчиталась сумма!");
        }

        [TestMethod]
        public void CalcPayment_CombineCalc_Cummulative()
        {
            const int qty = 20;

            const int taxbase = 10;


            var taxctry = Session.Catalogs.Country.GetByCode("004");
            var usd = Session.Catalogs.Currency.GetByAlpha3Code("USD");

            var eur = Session.Catalogs.Currency.GetByAlpha3Code("EUR");
            var unit = Session.Catalogs.Unit.GetByCode("112");
           

            var product = TestDomainHelper.CreateProduct(1, "2208201400", taxctry, 1000M, usd);
            product.Unit = unit;
            product.QtyTransp = qty;

            var rates = new Rates()
            {
                RateID = 1,
                TaxAdvalor = 11.000m,
                TaxSign = (byte)TaxesKind.Total,
                TaxSpecific = 2.000M,
                TaxCurrencyID = eur.ID,
                TaxBase = taxbase,
                TaxUnitID = unit.ID


            };

            var reardocs = Enumerable.Empty<GovermentResolutions>().AsQueryable();

            var ratereos = new RateInfo(rates, Session, reardocs);

            //делаем фэктовый конвертер валюты

            var converter = PaymentHelper.GetFakeConverter(Session, 151.51M, 203.45M);

            // будем обсчитывать платеж для этой ставки

            var payCalc = new CalcPayment(product, ratereos, converter);

            var result = payCalc.Calc();
            var sum = payCalc.Sum;
            Assert.IsTrue(result, "Расчет не удался!");
            // TaxesKind.Total adds both parts: 1000 × 11% × 151.51 = 16666.10 plus 20 / 10 × 2 EUR
            // × 203.45 = 813.80 gives 17479.90.
            Assert.AreEqual(17479.9M, sum, "Неверно рассчиталась сумма!");
        }

    }
}
