/*
 * Tests the catalog services of Cat.Desktop.SDK against small SQLite catalog images. Each test
 * builds its image with CatalogImage from a schema string and rows, and disposes it at the end
 * through using. Rate and tree values sit inside CData, written by CatalogImage.CData. They are
 * read back through an EncryptionService made from CatalogImage.TestKey, so each service reads
 * with the key the rows were written with. SqliteTypesInitializer runs once before any test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using AwesomeAssertions;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Enums;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Models;
using Cat.Desktop.SDK.Services;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Catalogs
{
    /// <summary>
    /// Ставки, дерево ТН ВЭД и МНР из образа справочников через сервисы Cat.Desktop.SDK.
    /// </summary>
    [TestClass]
    public class CatalogServicesTests
    {
        /// <summary>
        /// Query date shared by every test; rows are placed so that they are valid or not valid on
        /// it.
        /// </summary>
        private static readonly DateTime Date = new DateTime(2024, 5, 1);

        [ClassInitialize]
        public static void Init(TestContext context)
        {
            // Runs once, before the first test of the class opens any image.
            SqliteTypesInitializer.Initialize();
        }

        /// <summary>
        /// Only the tables and columns the rates queries read. GovermentResolutions.InsteadOfID
        /// links a decree to the decree it replaces, and Rates.PPID names the decree a rate row
        /// belongs to. Columns a test does not set stay null or take their defaults.
        /// </summary>
        private const string RatesSchema = @"
            CREATE TABLE GovermentResolutions (ID TEXT PRIMARY KEY, CountryID TEXT, InsteadOfID TEXT);
            CREATE TABLE RatesCountryIN (RateID TEXT, CountryID TEXT);
            CREATE TABLE Rates (ID TEXT PRIMARY KEY, GroupeCode TEXT, Comment TEXT, TaxAdvalor REAL, TaxSpecific REAL, TaxBase REAL,
                TaxUnitID TEXT, TaxCurrencyID TEXT, TaxSign INTEGER, HasException INTEGER DEFAULT 0, EndDate TEXT, BeginDate TEXT,
                TaxEmpty INTEGER, RateDetail TEXT, RateID INTEGER, PPID TEXT, IDPPBegins TEXT, IDPPEnds TEXT, arh_sign INTEGER DEFAULT 0,
                ignore_sign INTEGER DEFAULT 0, TaxAdvalor2 REAL, TaxSpecific2 REAL, TaxBase2 REAL, TaxUnitID2 TEXT, TaxCurrencyID2 TEXT,
                TaxSign2 INTEGER, TaxesCalc INTEGER, VTO_sign INTEGER DEFAULT 0, pref TEXT, description TEXT, ett_sign INTEGER DEFAULT 0,
                RTX_COD INTEGER, AddCode TEXT, RateClass INTEGER, Paymentcode TEXT, CData TEXT);";

        /// <summary>
        /// Builds an import-tax Rates row with a fresh ID, open from 2020 and optionally ending on
        /// endDate. The ad valorem rate and TaxesCalc go only into CData and the plain TaxAdvalor
        /// and TaxesCalc columns stay null, so values read back prove the service unpacked CData.
        /// </summary>
        private static object Rate(string code, Guid decree, double advalor, DateTime? endDate = null) => new
        {
            ID = Guid.NewGuid(), GroupeCode = code, RateID = (int)RateType.ImpTax, PPID = decree,
            BeginDate = new DateTime(2020, 1, 1), EndDate = endDate,
            CData = CatalogImage.CData(new { TaxAdvalor = advalor, TaxesCalc = 1 })
        };

        [TestMethod]
        public void GetRatesByTnved_ReturnsDecryptedRatesOfTheCode_WithoutReplacedDecreesAndExpiredRows()
        {
            // Trace for code 8471300000: the old decree's 8471 row is dropped because the new
            // decree replaces it. The new decree's 8471 row at 7 ended before Date, and the 9403
            // row does not match. Only the 847130 row at 5 remains.
            using var image = new CatalogImage(RatesSchema);
            var oldDecree = Guid.NewGuid();
            var newDecree = Guid.NewGuid();
            image.Insert("GovermentResolutions", new { ID = oldDecree });
            image.Insert("GovermentResolutions", new { ID = newDecree, InsteadOfID = oldDecree });
            image.Insert("Rates", Rate("8471", oldDecree, 10));
            image.Insert("Rates", Rate("847130", newDecree, 5));
            image.Insert("Rates", Rate("8471", newDecree, 7, endDate: new DateTime(2023, 12, 31)));
            image.Insert("Rates", Rate("9403", newDecree, 3));
            var correlationId = Guid.NewGuid();

            // Keys pair a caller's correlation id with a ten-digit code; the result dictionary is
            // keyed by that id and the rate type.
            var rates = new RatesService(image.Path, new EncryptionService(CatalogImage.TestKey)).GetRatesByTnved(new RateByTnvedRequest
            {
                Keys = new List<(Guid correlationId, string tnvedCode)> { (correlationId, "8471300000") },
                Date = Date,
                QueryType = RateByTnvedQueryType.General
            });

            // One key only; its rate type comes from the row's RateID, here ImpTax.
            rates.Keys.Should().Equal((correlationId, (short?)RateType.ImpTax));
            // CData comes back null while TaxAdvalor and TaxesCalc hold the unpacked values.
            rates[(correlationId, (short?)RateType.ImpTax)].Select(r => (r.TaxAdvalor, r.TaxesCalc, r.CData))
                .Should().Equal((5m, (short)1, (string)null));
        }

        [TestMethod]
        public void LoadRates_LeavesOutAReplacedDecreeOnlyForTheCodesItIsReplacedFor()
        {
            // RatesCountryOUT is added to the schema here, so LoadRates has that table to read as
            // well.
            using var image = new CatalogImage(RatesSchema + "CREATE TABLE RatesCountryOUT (RateID TEXT, CountryID TEXT);");
            var oldDecree = Guid.NewGuid();
            var newDecree = Guid.NewGuid();
            image.Insert("GovermentResolutions", new { ID = oldDecree });
            image.Insert("GovermentResolutions", new { ID = newDecree, InsteadOfID = oldDecree });
            image.Insert("Rates", Rate("8471", oldDecree, 10));
            image.Insert("Rates", Rate("847130", newDecree, 5));
            // Two requests keyed by their code, each with its own country; LoadRates fills the
            // Rates of each RateRequestResult in place.
            var requests = new[] { "8471300000", "8471500000" }.ToDictionary(tnved => tnved, tnved => new RateRequestResult
            {
                Key = new RateRequestKeyDto { Hash = tnved, RateId = (byte)RateType.ImpTax, Tnved = tnved, Date = Date, CountryId = Guid.NewGuid() }
            });

            new RatesService(image.Path, new EncryptionService(CatalogImage.TestKey)).LoadRates(requests, false);

            // 8471300000 falls under the new decree's 847130 row, so the replaced decree is left
            // out and only 5 remains.
            requests["8471300000"].Rates.Select(r => r.TaxAdvalor).Should().Equal(5m);
            // 8471500000 has no row of the new decree, so the old decree's 8471 row at 10 still
            // applies to it.
            requests["8471500000"].Rates.Select(r => r.TaxAdvalor).Should().Equal(10m);
        }

        [TestMethod]
        public void GetSborOnDate_WithNoFeeRowOnTheDate_ReturnsZero()
        {
            using var image = new CatalogImage(RatesSchema);
            // The only fee row ended before Date, so no fee row is valid on it.
            image.Insert("Rates", new { ID = Guid.NewGuid(), RateID = 8, BeginDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2023, 12, 31),
                CData = CatalogImage.CData(new { TaxAdvalor = 0.5 }) });

            // With no valid row the result is 0 rather than an exception.
            new RatesService(image.Path, new EncryptionService(CatalogImage.TestKey)).GetSborOnDate(Date).Should().Be(0m);
        }

        /// <summary>
        /// Tree rows keep TreeName and Name inside CData; the plain columns of the same names stay
        /// null.
        /// </summary>
        private const string TreeSchema = "CREATE TABLE TnvedTree (ID TEXT, Code TEXT, TreeName TEXT, Name TEXT, StartDate TEXT, EndDate TEXT, CData TEXT);";

        [TestMethod]
        public void GetDescription_DecryptsAndUnpacksTheRowValidOnTheDate()
        {
            using var image = new CatalogImage(TreeSchema);
            // Current row for the code, with no EndDate and its CData written with compress: true.
            image.Insert("TnvedTree", new { ID = Guid.NewGuid(), Code = "8471300000", StartDate = new DateTime(2022, 1, 1),
                CData = CatalogImage.CData(new { TreeName = "- портативные", Name = "Машины портативные" }, compress: true) });
            // Earlier row of the same code, ended before the current one began, so it is not valid
            // on Date.
            image.Insert("TnvedTree", new { ID = Guid.NewGuid(), Code = "8471300000", StartDate = new DateTime(2017, 1, 1), EndDate = new DateTime(2021, 12, 31),
                CData = CatalogImage.CData(new { TreeName = "старое", Name = "Старая редакция" }) });
            image.Insert("TnvedTree", new { ID = Guid.NewGuid(), Code = "9403100000", StartDate = new DateTime(2022, 1, 1),
                CData = CatalogImage.CData(new { TreeName = "- мебель", Name = "Мебель" }) });

            // The code argument is a prefix pattern with %, so 8471% takes in 8471300000 and
            // leaves out 9403100000.
            var found = new TreeService(image.Path, new EncryptionService(CatalogImage.TestKey)).GetDescription(Date, "8471%");

            // Exactly one description: the compressed row was unpacked and the ended row dropped.
            found.Select(d => (d.TreeName, d.Name)).Should().Equal(("- портативные", "Машины портативные"));
        }

        [TestMethod]
        public void GetAdditional_LeavesOutCodesThatStartAfterTheDate()
        {
            // TnvedDopCodes has no CData column; its values sit in plain columns.
            using var image = new CatalogImage("CREATE TABLE TnvedDopCodes (Tnved TEXT, ID TEXT, ParentID TEXT, Code TEXT, Name TEXT, StartDate TEXT, EndDate TEXT);");
            image.Insert("TnvedDopCodes", new { Tnved = "8471300000", ID = Guid.NewGuid(), Code = "0001", Name = "действующий", StartDate = new DateTime(2022, 1, 1) });
            // Starts after Date, so neither the list nor the count includes it.
            image.Insert("TnvedDopCodes", new { Tnved = "8471300000", ID = Guid.NewGuid(), Code = "0002", Name = "будущий", StartDate = new DateTime(2025, 1, 1) });
            var service = new TreeService(image.Path, new EncryptionService(CatalogImage.TestKey));

            service.GetAdditional(Date).Select(c => c.Code).Should().Equal("0001");
            // The count follows the same date rule as the list.
            service.GetAdditionalCount(Date).Should().Be(1);
        }

        [TestMethod]
        public void GetDescription_WithAnotherKey_Throws()
        {
            using var image = new CatalogImage(TreeSchema);
            image.Insert("TnvedTree", new { ID = Guid.NewGuid(), Code = "8471300000", StartDate = new DateTime(2022, 1, 1),
                CData = CatalogImage.CData(new { TreeName = "- портативные", Name = "Машины портативные" }) });
            // A 32-byte key made of the bytes 50 to 81, with TestKey's IV, so only the key differs
            // from the one the row was written with.
            var otherKey = new Cat.Desktop.SDK.CatalogsEncryptionOptions
            {
                Key = Convert.ToBase64String(Enumerable.Range(50, 32).Select(i => (byte)i).ToArray()),
                IV = CatalogImage.TestKey.IV
            };

            Action read = () => new TreeService(image.Path, new EncryptionService(otherKey)).GetDescription(Date, "8471%");

            // Reading with the wrong key surfaces as CryptographicException from GetDescription.
            read.Should().Throw<CryptographicException>();
        }

        [TestMethod]
        public void GetMNRProducts_FindsMeasuresByObfuscatedGroupCode()
        {
            // MNRDocsTnvedCode links a measure row to its act through DocId and to its document
            // through DocumentId.
            using var image = new CatalogImage(@"
                CREATE TABLE MNRNormAct (ID TEXT, Name TEXT, Nomer TEXT, StartDate TEXT, EndDate TEXT, Description TEXT, Dir INTEGER, CountryId TEXT);
                CREATE TABLE MNRDocument (id TEXT, DocName TEXT, ShortName TEXT);
                CREATE TABLE MNRDocsTnvedCode (ID TEXT, DocId TEXT, GroupCode TEXT, IsException INTEGER, Comment TEXT, StartDate TEXT, EndDate TEXT,
                    Regime INTEGER, Regimes TEXT, Dir INTEGER, DocumentId TEXT);");
            // The same instance writes the stored group codes and is given to MNRService, so
            // stored and requested codes pass through the same transform.
            var obfuscation = new TnvedCodeObfuscationService();
            var act = Guid.NewGuid();
            var document = Guid.NewGuid();
            image.Insert("MNRNormAct", new { ID = act, Name = "Решение Коллегии", Nomer = "30", StartDate = new DateTime(2015, 1, 1), Dir = 0 });
            image.Insert("MNRDocument", new { id = document, DocName = "Лицензия", ShortName = "Лиц." });
            image.Insert("MNRDocsTnvedCode", new { ID = Guid.NewGuid(), DocId = act, GroupCode = obfuscation.Obfuscate("8471"), Dir = 0, DocumentId = document });
            // A second group code that the requested code does not fall under.
            image.Insert("MNRDocsTnvedCode", new { ID = Guid.NewGuid(), DocId = act, GroupCode = obfuscation.Obfuscate("9403"), Dir = 0, DocumentId = document });

            // Rows leave Regime and Regimes null and still match Regime 40, with Direction 0 equal
            // to their Dir.
            var found = new MNRService(image.Path, obfuscation).GetMNRProducts(new MNRRequest
            {
                TnvedCodes = new List<string> { "8471300000" },
                Date = Date,
                Regime = "40",
                Direction = 0
            });

            // The returned GroupCode is the plain 8471, and Norm and Doc are filled from the
            // linked act and document.
            found.Select(p => (p.TnvedIt, p.Codes.GroupCode, p.Norm.Name, p.Doc.DocName))
                .Should().Equal(("8471300000", "8471", "Решение Коллегии", "Лицензия"));
        }
    }
}
