/*
 * Covers creating, saving and reloading specifications through Context, checking each property by
 * loading the saved document back by its ID. A new specification starts with no products. A header
 * comment, an added item and a regime picked from the session catalog are each expected to survive
 * a save and reload. The last test saves a document, then unlocks its header.
 */
using System;

using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    [TestClass]
    public class SpecDocumentTest : BaseDbTest
    {
        [TestMethod]
        public void SpecDocument_CreateTest()
        {
            Specification doc = Context.CreateSpecification("Новый");
            // A fresh specification has an empty product list on its header.
            Assert.AreEqual(0, doc.DocHeader.Products.Count);
            Assert.IsNotNull(doc);
        }

        [TestMethod]
        public void SpecDocument_CreateTestComment()
        {
            var document = Context.CreateSpecification("Новый");
            document.DocHeader.Comment = "Test";
            Assert.AreEqual(0, document.DocHeader.Products.Count);
            Assert.IsNotNull(document);

            Context.SaveSpecification(document);
            Specification loaded = Context.LoadSpecification(document.ID);

            Assert.AreEqual("Test", loaded.DocHeader.Comment);
        }

        [TestMethod]
        public void SpecDocument_CreateTestProductsCount()
        {
            var document = Context.CreateSpecification("Новый");
            // The item is added through Items, yet the reloaded header is expected to report it in
            // both ProductCount and Products. For one item both must read 1.
            document.Items.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
            Context.SaveSpecification(document);
            Specification sp = Context.LoadSpecification(document.ID);
            Assert.AreEqual(1, sp.DocHeader.ProductCount);
            Assert.AreEqual(1, sp.DocHeader.Products.Count);
        }

        [TestMethod]
        public void SpecDocument_BaseSaveTest()
        {
            Specification doc = Context.CreateSpecification("Новый");
            // The regime is found in the session catalog by direction and numeric code. After
            // reload, its Code cast to int must still equal the 40 passed here.
            GtdRegime r = Context.SessionManager.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Export, 40);
            doc.GtdRegime = r;
            Context.SaveSpecification(doc);
            Guid id = doc.ID;

            doc = Context.LoadSpecification(id);

            Assert.IsTrue(doc.ID == id, "Спецификация не сохранена!");
            Assert.AreEqual(40, (int)doc.GtdRegime.Code, "Режим не совпадает");
        }

        [TestMethod]
        public void SpecDocument_SaveTest()
        {
            Specification doc = Context.CreateSpecification("Новый");
            Context.SaveSpecification(doc);

            Guid id = doc.ID;

            // Unlocks the header after saving. The assertion that follows only checks that the
            // save assigned a non-empty ID.
            Context.UnlockDocument(doc.DocHeader);
            Assert.AreNotEqual(Guid.Empty, id, "ID не присвоился!");
        }
    }
}
