/*
 * Tests per-product payment calculation by ProductPayments. Each ProductPayments is built from a
 * specification item, a hand-filled RateSummaryInfo, a rate selector and a currency converter.
 * PaymentHelper supplies the test doubles: FakeRateSelectorZero, a FakeRateSelector wrapping a
 * SelectOneRate delegate, and a FakeCurrencyRateConverter holding USD and EUR rates. Each test
 * creates an import specification with one product, fills the summary with advalorem and/or
 * specific rates, calls CalcAll and compares one result with a fixed expected amount, so a change
 * in formula or rounding shows up as a failed assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PaymentsServices.Rates;
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.CurrencyRates;
using DALRETRO.Domain.Models.Rates;
using DALRETRO.Tests.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.PaymentsTest
{
	using Rates = DALRETRO.Domain.Models.Rates.Rates;

	/// <summary>
	/// Shared setup for the payment tests; GetKG and GetPiece only look units up by their catalog
	/// code.
	/// </summary>
	static class PaymentHelper
	{
		internal static Unit GetKG(SessionManager session)
		{
			return session.Catalogs.Unit.GetByCode("166");
		}
		internal static Unit GetPiece(SessionManager session)
		{
			return session.Catalogs.Unit.GetByCode("796");
		}
		/// <summary>
		/// Gives the document and its items ids, as a save would, so a calculation can refer to them.
		/// </summary>
		internal static void LocDbSetId(DALRETRO.Domain.Models.Documents.Specification spec)
		{
			// Only empty ids are replaced, so ids already set survive and a repeated call changes
			// nothing.
			if (spec.ID == Guid.Empty)
				spec.ID = Guid.NewGuid();
			foreach (var product in spec.Items)
			{
				if (product.ID == Guid.Empty)
					product.ID = Guid.NewGuid();
			}
		}
		public static IRateSelector GetFakeRateSelectorZero()
		{
			return new FakeRateSelectorZero();
		}
		public static IRateSelector GetFakeRateSelector(SelectOneRate selectOneRateDelegate)
		{
			return new FakeRateSelector(selectOneRateDelegate);
		}
		/// <summary>
		/// This adds only USD and EUR rates; unless overridden, USD converts at 151.51 and EUR at
		/// 203.45.
		/// </summary>
		public static ICurrencyRateConverter GetFakeConverter(SessionManager session, decimal usdRate = 151.51m, decimal eurRate = 203.45m)
		{
			var conver = new FakeCurrencyRateConverter();
			var usd = session.Catalogs.Currency.GetByAlpha3Code("USD");
			var eur = session.Catalogs.Currency.GetByAlpha3Code("EUR");
			var usdinfo = new CurrencyRateView
			{
				Currency = usd,
				Rate = usdRate
			};
			conver.Rates.Add(usdinfo);
			var eurinfo = new CurrencyRateView
			{
				Currency = eur,
				Rate = eurRate
			};
			conver.Rates.Add(eurinfo);
			return conver;
		}
	}
	[TestClass]
	[System.ComponentModel.DisplayName("Тест: Расчет платежей")]
	public class ProductPaymentsTest : BaseDbTest
	{

		[TestMethod]
		[Description("расчет суммы НДС")]
		public void Payments_CalcNDS()
		{
			var code = "2208201400";

			var doc = DALRETRO.AppServices.Context.CreateSpecification("Новый");
			doc.DocHeader.Name = "INIT_DOC";
			var country = Session.Catalogs.Country.GetByCode("004");
			var currency = Session.Catalogs.Currency.GetByAlpha3Code("USD");
			doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, code, country, 20m, currency));
			doc.GtdRegime = Session.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Import, 40);

			// The summary is filled by hand with one advalorem rate of 10 in ImpTax, so no rate
			// lookup against the database takes place.
			var ratesSummary = new RateSummaryInfo();
			var ratevalue = new Rates
			{
				RateID = 1,
				TaxAdvalor = (decimal?)10m
			};
			var goversAnti = Enumerable.Empty<GovermentResolutions>().AsQueryable();
			ratesSummary.ImpTax.Add(new RateInfo(ratevalue, Session, goversAnti));
			var selector = PaymentHelper.GetFakeRateSelectorZero();
			// USD, the product's currency, converts at 100 in this test; with these inputs CalcAll
			// is expected to give an NDS cost of exactly 220.
			var converter = PaymentHelper.GetFakeConverter(Session, usdRate: 100m);
			var payment = new ProductPayments(10m, doc.Items[0], selector, ratesSummary, converter, doc, new List<ParameterType>());
			Assert.IsTrue(payment.CalcAll());
			Assert.AreEqual(220m, payment.NDS.Cost);
		}
		[TestMethod]
		public void Payments_CalcImpTaxAdvalorTotal()
		{
			var code = "2208201400";

			var doc = DALRETRO.AppServices.Context.CreateSpecification("Новый");
			doc.DocHeader.Name = "INIT_DOC";
			var country = Session.Catalogs.Country.GetByCode("004");
			var currency = Session.Catalogs.Currency.GetByAlpha3Code("USD");
			doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, code, country, 20m, currency));
			doc.GtdRegime = Session.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Import, 40);

			var ratesSummary = new RateSummaryInfo();
			var ratevalue = new Rates
			{
				RateID = 1,
				TaxAdvalor = (decimal?)10m
			};
			var govers = Enumerable.Empty<GovermentResolutions>().AsQueryable();
			ratesSummary.ImpTax.Add(new RateInfo(ratevalue, Session, govers));
			var selector = PaymentHelper.GetFakeRateSelectorZero();
			// The second positional argument is usdRate, so USD converts at 150.51 while EUR keeps
			// its default.
			var converter = PaymentHelper.GetFakeConverter(Session, 150.51m);
			var payment = new ProductPayments(12m, doc.Items[0], selector, ratesSummary, converter, doc, new List<ParameterType>());
			Assert.IsTrue(payment.CalcAll());
			// Because it is written as a quotient of decimal literals, the expected total is
			// exactly 3708.57.
			Assert.AreEqual(370857m / 100m, payment.TotalCost);
		}
		[TestMethod]
		public void Payments_CalcImpTax_ExiseTotal()
		{
			var qtyMass = 20;
			var f1 = 1;

			var code = "2208201400";
			var doc = DALRETRO.AppServices.Context.CreateSpecification("Новый");
			doc.GtdRegime = Session.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Import, 40);
			doc.DocHeader.Name = "INIT_DOC";
			var country = Session.Catalogs.Country.GetByCode("004");
			var currency = Session.Catalogs.Currency.GetByAlpha3Code("USD");
			var currency2 = Session.Catalogs.Currency.GetByAlpha3Code("EUR");

			var product = TestDomainHelper.CreateProduct(1, code, country, 20m, currency);
			doc.DocHeader.Products.Add(product);
			// The same unit goes on the product and into the specific rate's TaxUnitID, and
			// QtyTransp gives the product a quantity of 20.
			var unit = Session.Catalogs.Unit.GetByCode("112");
			product.Unit = unit;
			product.QtyTransp = qtyMass;
			var ratesSummary = new RateSummaryInfo();
			var goversAnti = Enumerable.Empty<GovermentResolutions>().AsQueryable();
			var ratevalue = new Rates
			{
				RateID = 1,
				TaxAdvalor = (decimal?)10m
			};
			// AddRate also receives the regime, unlike the direct ImpTax.Add in the earlier tests;
			// the two rates here have the distinct RateID values 1 and 2.
			ratesSummary.AddRate(new RateInfo(ratevalue, Session, goversAnti), doc.GtdRegime);
			// The specific part is priced in EUR, and the converter holds its default rate of
			// 203.45 for that currency.
			ratevalue = new Rates
			{
				RateID = 2,
				TaxSpecific = (decimal?)2m,
				TaxCurrencyID = currency2.ID,
				TaxBase = f1,
				TaxUnitID = unit.ID
			};
			ratesSummary.AddRate(new RateInfo(ratevalue, Session, goversAnti), doc.GtdRegime);

			var selector = PaymentHelper.GetFakeRateSelectorZero();
			var converter = PaymentHelper.GetFakeConverter(Session, 150.51m);
			var payment = new ProductPayments(12m, doc.Items[0], selector, ratesSummary, converter, doc, new List<ParameterType>());
			Assert.IsTrue(payment.CalcAll());
			// With the specific rate added, the expected total rises from the advalorem-only
			// 3708.57 to 12823.13.
			Assert.AreEqual(1282313m / 100m, payment.TotalCost);
		}
		[TestMethod]
		public void Payments_SelectRate_CalcTotal()
		{
			var qtyMass = 20;
			var f1 = 1;

			var code = "2208201400";
			var doc = DALRETRO.AppServices.Context.CreateSpecification("Новый");
			doc.DocHeader.Name = "INIT_DOC";
			doc.GtdRegime = Session.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Import, 40);
			var country = Session.Catalogs.Country.GetByCode("004");
			var currency = Session.Catalogs.Currency.GetByAlpha3Code("USD");
			var currency2 = Session.Catalogs.Currency.GetByAlpha3Code("EUR");

			var product = TestDomainHelper.CreateProduct(1, code, country, 20m, currency);
			doc.DocHeader.Products.Add(product);
			var unit = Session.Catalogs.Unit.GetByCode("112");
			product.Unit = unit;
			product.QtyTransp = qtyMass;
			var ratesSummary = new RateSummaryInfo();

			var goversAnti = Enumerable.Empty<GovermentResolutions>().AsQueryable();
			// Both rates here carry RateID 2, where the previous test used 1 and 2; the selector
			// delegate below expects to receive them together as two candidates.
			var ratevalue = new Rates
			{
				RateID = 2,
				TaxAdvalor = (decimal?)10m
			};
			ratesSummary.AddRate(new RateInfo(ratevalue, Session, goversAnti), doc.GtdRegime);
			ratevalue = new Rates
			{
				RateID = 2,
				TaxSpecific = (decimal?)2m,
				TaxCurrencyID = currency2.ID,
				TaxBase = f1,
				TaxUnitID = unit.ID
			};
			ratesSummary.AddRate(new RateInfo(ratevalue, Session, goversAnti), doc.GtdRegime);
			// The delegate checks that it gets exactly two candidates, returns the Advalor one
			// through rateout and reports success with true; SingleOrDefault would throw if both
			// were Advalor.
			SelectOneRate selectorDlg = (List<RateInfo> rates, out RateInfo rateout) =>
			{
				Assert.AreEqual(2, rates.Count);
				rateout = rates.SingleOrDefault(e => e.RateCalcType == RateCalcType.Advalor);
				Assert.IsNotNull(rateout);

				return true;
			};

			var selector = PaymentHelper.GetFakeRateSelector(selectorDlg);
			var converter = PaymentHelper.GetFakeConverter(Session, 150.51m);
			var payment = new ProductPayments(12m, doc.Items[0], selector, ratesSummary, converter, doc, new List<ParameterType>());
			Assert.IsTrue(payment.CalcAll());
			// Choosing the advalorem rate gives the same 3708.57 total as the advalorem-only test,
			// and CalcSucsess must still be true.
			Assert.AreEqual(370857m / 100m, payment.TotalCost);
			Assert.IsTrue(payment.CalcSucsess);
		}
    }
}
