/*
 * Checks against a live database that static catalogs return known records and that a
 * specification with two products can be saved; the expected codes must already exist in that
 * database.
 */
using DALRETRO.AppServices;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests
{
    [TestClass]
    public sealed class DbConnectTest : BaseDbTest
    {
        [TestMethod]
        public void DBConnectTest_GetValueFromStaticCatalogTnved()
        {
            var tnved = Session.Catalogs.TnvedTree.GetByCode("2208201400");
            Assert.IsNotNull(tnved);
            Assert.IsNotNull(tnved.ID);
        }

        [TestMethod]
        public void DBTest_SaveProduct()
        {
            // Has no assertions: it passes when creating and saving a specification with two blank
            // products throws nothing.
            var spec = Context.CreateSpecification("Новый");
            spec.Items.Add(new DALRETRO.Domain.Models.Documents.Product());
            spec.Items.Add(new DALRETRO.Domain.Models.Documents.Product());
            Context.SaveSpecification(spec);
        }

        [TestMethod]
        public void DBTest_SelectGtdRegime()
        {
            var rec = Context.SessionManager.Catalogs.GtdRegime
                .FindRegime(DALRETRO.Domain.Enum.GtdDirectionEnum.Import, 40);
            Assert.IsNotNull(rec);
            Assert.AreEqual(40, (int)rec.Code);
        }

        [TestMethod]
        public void DBTest_SelectCountry()
        {
            // 840 is the ISO 3166 numeric code for the United States, so the record must carry
            // Alpha2 "US".
            var rec = Context.SessionManager.Catalogs.Country.GetByCode("840");
            Assert.IsNotNull(rec);
            Assert.AreEqual("840", rec.Code);
            Assert.AreEqual("US", rec.Alpha2);
        }
    }
}
