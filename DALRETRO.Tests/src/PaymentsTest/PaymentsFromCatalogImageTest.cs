/*
 * Integration tests for payment and rate calculations over a CatalogImage, a rates catalog that
 * each test builds from RatesSchema and the rows it inserts. Session puts a RatesService over the
 * image file into a new SessionManager, and PaymentsContext or RatesContext runs on that session.
 * FixedRateConverter gives 450 per USD and fails for any other currency. FirstRateSelector always
 * picks the first offered rate unless told to cancel, and records how many rates it was offered.
 * The tests cover duty, antidumping limited by a country list, VAT, the document fee allocated by
 * cost and by gross weight, decree names, the rates report and a cancelled choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AwesomeAssertions;
using ClosedXML.Excel;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Services;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.AppServices.PaymentsServices;
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Tests.Catalogs;
using DALRETRO.Tests.Grouping;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.PaymentsTest
{
    using Currency = DALRETRO.Domain.Models.Catalogs.Currency;
    using RateType = DALRETRO.Domain.Enum.RateType;

    /// <summary>
    /// Платежи товаров спецификации по ставкам из образа справочников, который строит тест.
    /// </summary>
    [TestClass]
    public class PaymentsFromCatalogImageTest
    {
        /// <summary>
        /// A fixed calculation date after the 2020-01-01 BeginDate that Rate sets, so every
        /// inserted rate is in force.
        /// </summary>
        private static readonly DateTime Date = new DateTime(2024, 5, 1);
        /// <summary>
        /// The converter compares currencies by ID, so a product must use this very instance (or
        /// the same ID) to get the 450 rate.
        /// </summary>
        private static readonly Currency Usd = new Currency { ID = Guid.NewGuid(), Code = "840", Alpha3 = "USD" };
        private static readonly Country China = new Country { ID = Guid.NewGuid(), Code = "156" };
        private static readonly Country Germany = new Country { ID = Guid.NewGuid(), Code = "276" };

        /// <summary>
        /// Only the tables and columns the rate queries read; the tax values of a rate sit in its
        /// CData column, as built by Rate.
        /// </summary>
        private const string RatesSchema = @"
            CREATE TABLE GovermentResolutions (ID TEXT PRIMARY KEY, Number TEXT, Name TEXT, CountryID TEXT, InsteadOfID TEXT);
            CREATE TABLE RatesCountryIN (RateID TEXT, CountryID TEXT);
            CREATE TABLE Rates (ID TEXT PRIMARY KEY, GroupeCode TEXT, Comment TEXT, TaxAdvalor REAL, TaxSpecific REAL, TaxBase REAL,
                TaxUnitID TEXT, TaxCurrencyID TEXT, TaxSign INTEGER, HasException INTEGER DEFAULT 0, EndDate TEXT, BeginDate TEXT,
                TaxEmpty INTEGER, RateDetail TEXT, RateID INTEGER, PPID TEXT, IDPPBegins TEXT, IDPPEnds TEXT, arh_sign INTEGER DEFAULT 0,
                ignore_sign INTEGER DEFAULT 0, TaxAdvalor2 REAL, TaxSpecific2 REAL, TaxBase2 REAL, TaxUnitID2 TEXT, TaxCurrencyID2 TEXT,
                TaxSign2 INTEGER, TaxesCalc INTEGER, VTO_sign INTEGER DEFAULT 0, pref TEXT, description TEXT, ett_sign INTEGER DEFAULT 0,
                RTX_COD INTEGER, AddCode TEXT, RateClass INTEGER, Paymentcode TEXT, CData TEXT, ReducedNDSDocCodes TEXT);";

        private sealed class FixedRateConverter : ICurrencyRateConverter
        {
            /// <summary>
            /// Any currency other than Usd throws, so a product in another currency shows up at
            /// once instead of being priced at zero.
            /// </summary>
            public decimal GetRateCoff(Currency currency) => currency.ID == Usd.ID ? 450m : throw new Exception("Нет курса " + currency.Alpha3);

            public bool TryGetRateCoff(Currency currency, out decimal ratecoff, out string error)
            {
                error = null;
                // The non-throwing variant returns false with a message for any currency but Usd,
                // using zero as the "no rate" mark.
                ratecoff = currency.ID == Usd.ID ? 450m : 0m;
                if (ratecoff == 0)
                    error = "Нет курса " + currency.Alpha3;
                return ratecoff != 0;
            }
        }

        private sealed class FirstRateSelector : IRateSelector
        {
            public List<int> Offered { get; } = new List<int>();

            public bool Cancel { get; set; }

            public bool SelectOneRate(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate, out RateInfo selectedrate)
            {
                // Records the size of each offered list, so a test can check how many rates
                // matched before the choice.
                Offered.Add(rates.Count);
                // On cancel it hands back no rate and returns false, which the last test expects
                // to count as one error on the row.
                selectedrate = Cancel ? null : rates[0];
                return !Cancel;
            }

            /// <summary>
            /// Never asks for interactive choice, so the calculation calls SelectOneRate directly.
            /// </summary>
            public bool NeedInteractive(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate) => false;

            public void ClearSaved()
            {
            }
        }

        /// <summary>
        /// Builds an anonymous Rates row. RateID holds the RateType as an integer, PPID links to
        /// the decree, and GroupeCode is a TNVED prefix, so "2208" covers 2208201400. The advalorem
        /// percent goes into encrypted CData with TaxesCalc 1.
        /// </summary>
        private static object Rate(string code, Guid decree, RateType type, double advalor) => new
        {
            ID = Guid.NewGuid(), GroupeCode = code, RateID = (int)type, PPID = decree, BeginDate = new DateTime(2020, 1, 1),
            CData = CatalogImage.CData(new { TaxAdvalor = advalor, TaxesCalc = 1 })
        };

        [ClassInitialize]
        public static void Init(TestContext context)
        {
            // SQLite type mapping and the empty user fields are set up once per class, before any
            // image is opened.
            SqliteTypesInitializer.Initialize();
            EmptyUserFields.Initialize();
        }

        private static SessionManager Session(CatalogImage image)
        {
            // Each session gets a new ID and only the rates service; the other three services are
            // left null.
            var session = new SessionManager(Guid.NewGuid());
            session.CreateCatServices(new RatesService(image.Path, new EncryptionService(CatalogImage.TestKey)), null, null, null);
            return session;
        }

        [TestMethod]
        public void GetPayments_WithRatesFromCatalogImage_DutyAntidumpingAndVatPerProductAndTotal()
        {
            // Disposing the image at the end of the test removes its catalog file.
            using var image = new CatalogImage(RatesSchema);
            var decree = Guid.NewGuid();
            image.Insert("GovermentResolutions", new { ID = decree, Number = "1", Name = "Решение" });
            image.Insert("Rates", Rate("2208", decree, RateType.ImpTax, 10));
            var antidumping = Rate("220820", decree, RateType.Antideping, 5);
            image.Insert("Rates", antidumping);
            // The ID is read by reflection because the row is anonymous; this link limits the
            // antidumping rate to China only.
            image.Insert("RatesCountryIN", new { RateID = (Guid)antidumping.GetType().GetProperty("ID").GetValue(antidumping), CountryID = China.ID });
            // An empty GroupeCode makes the VAT rate apply to every code, so both products get
            // VAT.
            image.Insert("Rates", Rate("", decree, RateType.NDS, 12));

            var session = Session(image);

            var specification = Context.CreateSpecification("Платежи");
            specification.DocHeader.Products.Add(new Product { Name = "Китай", TnvedCode = "2208201400", Country = China, InvoiceCost = 1000m, InvCurrency = Usd });
            // The same goods and price as the first product, differing only in country, so any
            // difference in payments comes from the antidumping list.
            specification.DocHeader.Products.Add(new Product { Name = "Германия", TnvedCode = "2208201400", Country = Germany, InvoiceCost = 1000m, InvCurrency = Usd });

            // Zero transport rate, no parameters to recalculate at zero, and both flags false, so
            // only the inserted rates shape the result.
            var payments = new PaymentsContext(session).GetPayments(specification.Items.Cast<IPaymentProduct>().ToList(), specification, Date,
                specification.ID, new FirstRateSelector(), new FixedRateConverter(), transportRateUSD: 0,
                parametersForRecalculationWithValueOfZero: new List<ParameterType>(), isFAC: false, isZeroCustoms: false).ToList();

            // Drops the total row, leaving one ProductPayments per product in input order.
            var rows = payments.Where(p => !p.IsTotal).Cast<ProductPayments>().ToList();
            rows.Select(r => r.ErrorList.Count).Should().Equal(0, 0);
            // 1000 USD × 450 = 450000; пошлина 10% = 45000; антидемпинговая 5% только для страны из перечня = 22500;
            // НДС 12% с суммы стоимости и пошлин
            rows.Select(r => (r.CustomsCost, r.Duty.Cost, r.Antideping.Cost, r.NDS.Cost, r.TotalCost))
                .Should().Equal((450000m, 45000m, 22500m, 62100m, 579600m), (450000m, 45000m, 0m, 59400m, 554400m));
            // VAT works out as China (450000+45000+22500)×12% = 62100 and Germany 495000×12% =
            // 59400; the total row adds 579600 and 554400.
            payments.Single(p => p.IsTotal).TotalCost.Should().Be(579600m + 554400m);
        }

        /// <summary>
        /// Товары сгруппированной ДТ так, как их передает кнопка "Платежи" (без виртуальных строк групп,
        /// по номеру): итог - итог товаров; сбор документа 0,5% распределяется по товарам по таможенной
        /// стоимости, а после выбора в окне распределения - по весу брутто.
        /// </summary>
        [TestMethod]
        public void GetPayments_GroupedDT_TotalIsGoodsTotal_FeeSpreadByChosenMode()
        {
            using var image = new CatalogImage(RatesSchema);
            var decree = Guid.NewGuid();
            image.Insert("GovermentResolutions", new { ID = decree });
            image.Insert("Rates", Rate("2208", decree, RateType.ImpTax, 10));
            // A rate row with the raw type value 8, no code and TaxAdvalor 0.5 supplies the fee
            // the test checks at 0.5% of customs cost.
            image.Insert("Rates", new { ID = Guid.NewGuid(), RateID = 8, BeginDate = new DateTime(2020, 1, 1), CData = CatalogImage.CData(new { TaxAdvalor = 0.5 }) });
            var specification = Context.CreateSpecification("Платежи");
            specification.DocHeader.Products.Add(new Product { Name = "A", TnvedCode = "2208201400", Country = China, InvoiceCost = 10m, Brutto = 1m, InvCurrency = Usd });
            specification.DocHeader.Products.Add(new Product { Name = "B", TnvedCode = "2208201400", Country = China, InvoiceCost = 50m, Brutto = 1m, InvCurrency = Usd });
            // C has a code with no duty rate in the image, and its weight of 2 against 1 and 1
            // makes the allocation by weight differ from the one by cost.
            specification.DocHeader.Products.Add(new Product { Name = "C", TnvedCode = "0101210000", Country = China, InvoiceCost = 100m, Brutto = 2m, InvCurrency = Usd });
            var formatDt = Context.CreateNewFormatDTbyDoc(specification);
            GroupManager.GetGroupManager(formatDt).Execute(FormatDTGroupType.Tnved);
            // A and B share a TNVED code, so grouping by code must produce exactly one virtual
            // group row.
            formatDt.GroupItems.Count(p => p.IsVirtual).Should().Be(1);

            // Virtual rows are removed and the rest ordered by Position, as the payments button
            // passes them.
            var products = formatDt.GroupItems.Where(p => !p.IsVirtual).OrderBy(p => p.Position).Cast<IPaymentProduct>().ToList();
            var payments = new PaymentsContext(Session(image)).GetPayments(products, formatDt, Date, formatDt.ID, new FirstRateSelector(),
                new FixedRateConverter(), 0, new List<ParameterType>(), false, false).ToList();

            var rows = payments.OfType<ProductPayments>().ToList();
            var total = payments.Single(p => p.IsTotal);
            // 160 USD × 450 = 72000; сбор 0,5% = 360: 22,50 + 112,50 + 225,00 по стоимости
            total.CustomsCost.Should().Be(72000m);
            total.ErrorList.Should().BeEmpty();
            total.SborCost.Should().Be(360m);
            // 360 is split by cost: 360×10/160 = 22.5, 360×50/160 = 112.5, 360×100/160 = 225.
            rows.Select(r => r.SborCost).Should().Equal(22.5m, 112.5m, 225m);
            total.TotalCost.Should().Be(rows.Sum(r => r.TotalCost));

            // Reallocates the same 360 over the rows by gross weight, changing their SborCost in
            // place.
            PaymentsContext.AllocateSbor(rows, total.SborCost, AllocationMode.Brutto);

            // Total weight is 4, so 360×1/4 = 90 for A and B and 360×2/4 = 180 for C.
            rows.Select(r => r.SborCost).Should().Equal(90m, 90m, 180m);
            // A total rebuilt from the rows must still add up to 360, so the reallocation keeps
            // the sum.
            new TotalProductPayments(rows).SborCost.Should().Be(360m);
        }

        [TestMethod]
        public void GetRates_DecreeOfProgramCountry_HasItsName()
        {
            using var image = new CatalogImage(RatesSchema);
            var decree = Guid.NewGuid();
            // The country ID is set to a fixed value, and the test expects the decree's own Name
            // to reach the rate's Resolution.
            image.Insert("GovermentResolutions", new { ID = decree, Number = "80", Name = "Постановление РК", CountryID = "CB260BDC-9CC0-46CC-87B6-756EC8FC43F9" });
            image.Insert("Rates", Rate("2208", decree, RateType.ImpTax, 10));

            // Single requires exactly one matching import-duty rate.
            var rate = new RatesContext(Session(image)).GetRates(RateType.ImpTax, "2208201400", null, Date).Single();

            rate.Resolution.Name.Should().Be("Постановление РК");
        }

        [TestMethod]
        public void RatesReport_WritesCodeAsTextWithItsDutyRate()
        {
            using var image = new CatalogImage(RatesSchema);
            var decree = Guid.NewGuid();
            image.Insert("GovermentResolutions", new { ID = decree });
            image.Insert("Rates", Rate("0101", decree, RateType.ImpTax, 10));
            var specification = Context.CreateSpecification("Ставки");
            specification.DocHeader.Products.Add(new Product { Name = "Лошади", TnvedCode = "0101210000", Country = China });
            var formatDt = Context.CreateNewFormatDTbyDoc(specification);
            formatDt.DocHeader.EventDate = Date;
            var fileName = System.IO.Path.Combine(image.Directory, "rates.xlsx");
            // The report is built while the static Context.SessionManager points at the image;
            // finally clears it, so later tests do not inherit this session.
            Context.SessionManager = Session(image);
            try
            {
                new RatesReport().BuildReport(formatDt, fileName);
            }
            finally
            {
                Context.SessionManager = null;
            }

            using (var workbook = new XLWorkbook(fileName))
            {
                var row = workbook.Worksheet(1).Row(2);
                // Row 2 is the first row under the header. The code cell must be text so the
                // leading zero of "0101210000" survives, and the duty is written as "10%".
                row.Cell(3).DataType.Should().Be(XLDataType.Text);
                (row.Cell(3).GetString(), row.Cell(4).GetString()).Should().Be(("0101210000", "10%"));
            }
        }

        [TestMethod]
        public void GetPayments_TwoDutyRates_SelectorChoosesOrCancelCountsAsError()
        {
            using var image = new CatalogImage(RatesSchema);
            var decree = Guid.NewGuid();
            image.Insert("GovermentResolutions", new { ID = decree });
            image.Insert("Rates", Rate("2208", decree, RateType.ImpTax, 10));
            // Both the 4-digit and the 6-digit prefix match 2208201400, so the selector is offered
            // two rates.
            image.Insert("Rates", Rate("220820", decree, RateType.ImpTax, 15));
            var specification = Context.CreateSpecification("Платежи");
            specification.DocHeader.Products.Add(new Product { TnvedCode = "2208201400", Country = Germany, InvoiceCost = 100m, InvCurrency = Usd });

            // The same product is calculated twice, once picking the first rate and once
            // cancelling, each with a new session and selector.
            foreach (var cancel in new[] { false, true })
            {
                var selector = new FirstRateSelector { Cancel = cancel };
                var row = new PaymentsContext(Session(image)).GetPayments(specification.Items.Cast<IPaymentProduct>().ToList(), specification, Date,
                    specification.ID, selector, new FixedRateConverter(), 0, new List<ParameterType>(), false, false)
                    .OfType<ProductPayments>().Single();

                selector.Offered.Should().Equal(2);
                row.CalcSucsess.Should().Be(!cancel);
                row.ErrorList.Should().HaveCount(cancel ? 1 : 0);
                // 100 USD × 450 = 45000 of customs cost, so the duty is 45000 × rate/100, that is
                // the chosen percent × 450; a cancelled choice gives 0.
                row.Duty.Cost.Should().Be(cancel ? 0m : row.Duty.Rate.TaxAdvalor * 450m);
            }
        }
    }
}
