/*
 * Checks which non-tariff measures MNRContext reports for a product, using a small catalog image
 * with three tables. The tables hold normative acts with a direction and an optional country,
 * measure documents, and rows that tie an act and a document to a TNVED group. Four acts are
 * written, three for direction 0 and one for direction 1, all on the group of the product's code.
 * MNRService reads the image through the session's catalog services, and the test compares the
 * sorted measure names for each direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AwesomeAssertions;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Services;
using DALRETRO.AppServices.MNRServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Tests.Grouping;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Catalogs
{
    /// <summary>
    /// Меры нетарифного регулирования товаров документа (кнопка "МНР") из образа справочников.
    /// </summary>
    [TestClass]
    public class MNRContextTests
    {
        private static readonly Guid WorkCountry = Guid.Parse("CB260BDC-9CC0-46CC-87B6-756EC8FC43F9");

        [ClassInitialize]
        public static void Init(TestContext context)
        {
            SqliteTypesInitializer.Initialize();
            EmptyUserFields.Initialize();
        }

        [TestMethod]
        public void GetMNRProducts_TakesMeasuresOfTheDirectionByUnionAndWorkCountryActs()
        {
            using var image = new CatalogImage(@"
                CREATE TABLE MNRNormAct (ID TEXT, Name TEXT, Nomer TEXT, StartDate TEXT, EndDate TEXT, Description TEXT, Dir INTEGER, CountryId TEXT);
                CREATE TABLE MNRDocument (id TEXT, DocName TEXT, ShortName TEXT);
                CREATE TABLE MNRDocsTnvedCode (ID TEXT, DocId TEXT, GroupCode TEXT, IsException INTEGER, Comment TEXT, StartDate TEXT, EndDate TEXT,
                    Regime INTEGER, Regimes TEXT, Dir INTEGER, DocumentId TEXT);");
            var obfuscation = new TnvedCodeObfuscationService();
            var china = new Country { ID = Guid.NewGuid(), Code = "156" };
            // Writes one act, its document and the link row between them, with the same direction
            // on the act and the link. A null country leaves CountryId NULL; otherwise the id is
            // stored upper-case.
            void Measure(int dir, Guid? actCountry, string shortName)
            {
                var act = Guid.NewGuid();
                var document = Guid.NewGuid();
                image.Insert("MNRNormAct", new { ID = act, Name = "Акт " + shortName, StartDate = new DateTime(2015, 1, 1), Dir = dir, CountryId = actCountry?.ToString().ToUpperInvariant() });
                image.Insert("MNRDocument", new { id = document, DocName = shortName, ShortName = shortName });
                // The group code goes through the same service instance that MNRService is given
                // below, so the stored groups match what the lookup produces for the product's
                // code.
                image.Insert("MNRDocsTnvedCode", new { ID = Guid.NewGuid(), DocId = act, GroupCode = obfuscation.Obfuscate("8471"), Dir = dir, DocumentId = document });
            }
            Measure(0, null, "Ввоз ЕАЭС");
            Measure(0, WorkCountry, "Ввоз РК");
            Measure(0, china.ID, "Ввоз Китай");
            Measure(1, null, "Вывоз ЕАЭС");
            var session = new SessionManager(Guid.NewGuid());
            session.CreateCatServices(null, new MNRService(image.Path, obfuscation), null, null);
            var product = new Product { Name = "Ноутбук", TnvedCode = "8471300000", Country = china };

            // Sorted so the comparison does not depend on the order in which the measures come
            // back.
            string Measures(GtdDirectionEnum direction) => string.Join("; ", new MNRContext(session)
                .GetMNRProducts(new List<IMNRProduct> { product }, direction, "40", new DateTime(2024, 5, 1), Guid.Empty)
                .Select(r => r.CodeMera).OrderBy(m => m));

            // Import gets the act without a country and the act for WorkCountry. The China act,
            // also an import act, is left out even though the product comes from China. Export
            // gets only its own act.
            Measures(GtdDirectionEnum.Import).Should().Be("Ввоз ЕАЭС; Ввоз РК");
            Measures(GtdDirectionEnum.Export).Should().Be("Вывоз ЕАЭС");
        }
    }
}
