/*
 * Checks rate lookup against the session's catalogs. The first three tests build a single rate
 * record and assert which calculation kind RateInfo derives from the fields that are filled. The
 * other three fill a new specification with products, copy its items into a list of
 * IPaymentProduct, and pass them with an import regime and the current time to
 * RatesContextProducts.GetRatesProducts. Every test uses BaseDbTest's Session, so lookups by
 * currency, unit and country code, and the rates returned, depend on the catalog data that session
 * reads.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PaymentsServices.Rates;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Rates;
using DALRETRO.Core;
using DALRETRO.Tests.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.PaymentsTest
{
	[TestClass]
	[DisplayName("Тест: Получение ставок")]
	public class GetRatesTest : BaseDbTest
	{
		[TestMethod]
		public void GetRates_GetRatesByTypeAdvalor()
		{
			// Only the advalorem field is set, and the assertion expects that alone to yield
			// RateCalcType.Advalor.
			var rate = new DALRETRO.Domain.Models.Rates.Rates
			{
				TaxAdvalor = (decimal?)10m
			};
			// An empty set of government resolutions makes the result depend on the rate fields
			// alone; every RateInfo in this class gets the same empty set.
			var govs = Enumerable.Empty<GovermentResolutions>().AsQueryable();
			var rateinfo = new RateInfo(rate, Session, govs);

			Assert.AreEqual(RateCalcType.Advalor, rateinfo.RateCalcType);
		}
		[TestMethod]
		public void GetRates_GetRatesByTypeSpecific()
		{
			var fmult = 10;
			var currency = Session.Catalogs.Currency.GetByCode("840");
			// First throws when no unit name contains the text, so the catalog must hold such a
			// unit for the test to run.
			var unit = Session.Catalogs.Unit.GetAll().First(e => e.Name.Contains("ШТУКА"));
			// A specific rate is given its amount with a currency, a base quantity and a unit, and
			// no advalorem value, which should yield RateCalcType.Specific.
			var rate = new DALRETRO.Domain.Models.Rates.Rates
			{
				TaxSpecific = (decimal?)2m,
				TaxCurrencyID = currency.ID,
				TaxBase = fmult,
				TaxUnitID = unit.ID
			};
			var govs = Enumerable.Empty<GovermentResolutions>().AsQueryable();
			var rateinfo = new RateInfo(rate, Session, govs);

			Assert.AreEqual(RateCalcType.Specific, rateinfo.RateCalcType);
		}
		[TestMethod]
		public void GetRates_GetRatesByTypeCombine()
		{
			var fmult = 10;
			var currency = Session.Catalogs.Currency.GetByCode("840");
			var unit = Session.Catalogs.Unit.GetAll().First(e => e.Name.Contains("ШТУКА"));
			// Both the advalorem and the specific parts are set here, together with TaxSign, and
			// this combination is expected to read as Combine.
			var rate = new DALRETRO.Domain.Models.Rates.Rates
			{
				TaxAdvalor = (decimal?)10m,
				TaxSign = 1,
				TaxSpecific = (decimal?)2m,
				TaxCurrencyID = currency.ID,
				TaxBase = fmult,
				TaxUnitID = unit.ID
			};
			var govs = Enumerable.Empty<GovermentResolutions>().AsQueryable();
			var rateinfo = new RateInfo(rate, Session, govs);

			Assert.AreEqual(RateCalcType.Combine, rateinfo.RateCalcType);
		}
		[TestMethod]
		public void GetRates_Get10Rates()
		{
			// Candidate codes come from TnvedTree.GetAll10Ordered; drawing among them at random
			// makes the product codes differ between runs.
			var tnveds = Session.Catalogs.TnvedTree.GetAll10Ordered().ToList();

			Random rnd = new Random();
			var indmax = tnveds.Count() - 1;
			var doc = DALRETRO.AppServices.Context.CreateSpecification("Новый");
			doc.DocHeader.Name = "INIT_DOC";
			var country = Session.Catalogs.Country.GetByCode("004");
			var currency = Session.Catalogs.Currency.GetAll().First();
			for (int i = 0; i < 10; i++)
			{
				var index = rnd.Next(0, indmax);
				var tnved = tnveds[index];
				doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(i, tnved.Code, country, 20m, currency));
			}
			var regime = DALRETRO.AppServices.Context.SessionManager.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Import, 40);
			// The list is typed as IPaymentProduct so it can go to GetRatesProducts, and the next
			// assertion checks that the copy kept every item.
			var ass = new List<IPaymentProduct>(doc.Items.Count);
			doc.Items.ToList().ForEach(ass.Add);
			Assert.AreEqual(doc.Items.Count, ass.Count);
			var perf = new PerfCounter();
			perf.Start();
			var bootRates = new RatesContextProducts(Session);
			var rates = bootRates.GetRatesProducts(ass, regime, DateTime.Now, doc.ID);
			var timew = perf.Finish();
			var info = $"GetRates 10000 goods {timew} sec";
			// One rates entry is expected per document item, whatever codes were drawn.
			Assert.AreEqual(doc.Items.Count, rates.Count, "кол-во товаров не соответсвует количеству товаров со ставками");
		}
		[TestMethod]
		public void GetRates_GetRatesProducts()
		{
			var doc = DALRETRO.AppServices.Context.CreateSpecification("Новый");
			doc.DocHeader.Name = "INIT_DOC";
			var country = Session.Catalogs.Country.GetByCode("004");
			var currency = Session.Catalogs.Currency.GetAll().First();
			// A fixed list of ten codes makes this the repeatable counterpart of the random test
			// above.
			var tnveds = new List<string>
			{
				"7305110001",
				"0304425000",
				"0406301000",
				"0603191000",
				"2710122509",
				"3702319800",
				"4106920000",
				"6506999010",
				"8486400001",
				"9504908009"
			};
			for (int i = 0; i < tnveds.Count; i++)
			{
				doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(i, tnveds[i], country, 20m, currency));
			}
			var regime = DALRETRO.AppServices.Context.SessionManager.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Import, 40);
			var ass = new List<IPaymentProduct>(doc.Items.Count);
			doc.Items.ToList().ForEach(ass.Add);
			Assert.AreEqual(doc.Items.Count, ass.Count);
			var bootRates = new RatesContextProducts(Session);
			var rates = bootRates.GetRatesProducts(ass, regime, DateTime.Now, doc.ID);
			Assert.AreEqual(doc.Items.Count, rates.Count, "кол-во товаров не соответсвует количеству товаров со ставками");
		}
		[TestMethod]
		public void GetRates_GetRateCountryExclude()
		{
			var doc = DALRETRO.AppServices.Context.CreateSpecification("Новый");
			doc.DocHeader.Name = "INIT_DOC";
			var country = Session.Catalogs.Country.GetByCode("804");
			var country2 = Session.Catalogs.Country.GetByCode("004");
			var currency = Session.Catalogs.Currency.GetAll().First();
			// Both products share the code and differ only by country, so any difference between
			// their results comes from the country.
			doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "7305110001", country, 20m, currency));
			doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "7305110001", country2, 20m, currency));
			var ass = new List<IPaymentProduct>(doc.Items.Count);
			doc.Items.ToList().ForEach(ass.Add);
			var regime = DALRETRO.AppServices.Context.SessionManager.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Import, 40);
			var bootRates = new RatesContextProducts(Session);
			var rates = bootRates.GetRatesProducts(ass, regime, DateTime.Now, doc.ID);
			Assert.AreEqual(doc.Items.Count, rates.Count);
			// The counts six and zero depend on the rate data the session reads; results are read
			// by index in the order the products were added.
			Assert.AreEqual(6, rates[0].Rates.Antideping.Count);
			Assert.AreEqual(0, rates[1].Rates.Antideping.Count);
		}
	}
}
