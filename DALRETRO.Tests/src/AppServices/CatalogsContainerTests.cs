/*
 * One test builds an SQLite catalog image holding a single TnvedTree row and points a new session
 * at it. It then checks that CatalogsContainer.CreateServices fills the session's services and
 * that the tree service finds that row. The static Context.SessionManager and
 * CatalogsContainer.EncryptionOptions are set for the test and reset in finally, so later tests do
 * not inherit them.
 */
using System;
using System.Linq;
using AwesomeAssertions;
using Cat.Desktop.SDK.Helpers;
using DALRETRO.AppServices;
using DALRETRO.Domain;
using DALRETRO.Tests.Catalogs;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.AppServicesCore
{
    /// <summary>
    /// Сервисы справочников сессии над образом SQLite.
    /// </summary>
    [TestClass]
    public class CatalogsContainerTests
    {
        [ClassInitialize]
        public static void Init(TestContext context)
        {
            SqliteTypesInitializer.Initialize();
        }

        [TestMethod]
        public void CreateServices_GivesTheSessionServicesOverItsImage()
        {
            using var image = new CatalogImage("CREATE TABLE TnvedTree (ID TEXT, Code TEXT, TreeName TEXT, Name TEXT, StartDate TEXT, EndDate TEXT, CData TEXT);");
            // The row starts before the date asked for and has no EndDate, so the lookup falls
            // within it; the "8471%" pattern matches code 8471300000 by its prefix.
            image.Insert("TnvedTree", new { ID = Guid.NewGuid(), Code = "8471300000", StartDate = new DateTime(2022, 1, 1),
                CData = CatalogImage.CData(new { TreeName = "- портативные", Name = "Машины портативные" }) });
            var session = new SessionManager(Guid.NewGuid()) { CatalogsImageFullPath = image.Path };
            Context.SessionManager = session;
            // The image is opened with the test key, which must be set before CreateServices reads
            // it.
            CatalogsContainer.EncryptionOptions = CatalogImage.TestKey;
            try
            {
                CatalogsContainer.CreateServices(false);

                session.RatesService.Should().NotBeNull();
                session.MNRService.Should().NotBeNull();
                session.CatalogsFacade.Should().NotBeNull();
                session.TreeService.GetDescription(new DateTime(2024, 5, 1), "8471%")
                    .Select(d => d.Name).Should().Equal("Машины портативные");
            }
            finally
            {
                Context.SessionManager = null;
                CatalogsContainer.EncryptionOptions = null;
            }
        }
    }
}
