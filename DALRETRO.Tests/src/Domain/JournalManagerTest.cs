/*
 * Exercises the journal operations on Context against the database context supplied by BaseDbTest.
 * The operations are filtering specification and format documents by their header's deletion flag,
 * saving and reloading by ID, marking a document deleted, and copying a document. Tests that query
 * by ID save first, so the header ID they match on is already assigned. The clone tests check that
 * saving a copy, edited or not, leaves the reloaded source document's name and items as they were
 * created.
 */
using System;
using System.Linq;

using DALRETRO.AppServices;
using DALRETRO.Core;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    [TestClass]
    public class JournalManagerTest : BaseDbTest
    {
        [TestMethod]
        public void JournalManager_GetSpecificJournalsTest()
        {
            // Only checks that the filtered query returns a non-null result, not that any active
            // specification exists.
            Assert.IsNotNull(Context.AllSpecifications(d => d.DocHeader.IsDeleted == false));
        }

        [TestMethod]
        public void JournalManager_GetFormatDTJournalsTest()
        {
            Assert.IsNotNull(Context.AllFormatDTs(d => d.DocHeader.IsDeleted == false));
        }

        [TestMethod]
        public void JournalManager_GetDeletedJournals()
        {
            // Same query with the opposite filter, selecting specifications whose header carries
            // the deleted flag that MarkDocumentDelete sets.
            Assert.IsNotNull(Context.AllSpecifications(e => e.DocHeader.IsDeleted));
        }

        [TestMethod]
        public void JournalManager_GetSpecificJournals()
        {
            var d = Context.CreateSpecification("Новый");
            d.DocHeader.Name = "Test1_Add";
            Context.SaveSpecification(d);

            // The header ID is read after the save, and the assertion below requires it to be
            // non-empty at that point.
            Guid headid = d.DocHeader.ID;

            Assert.AreNotEqual(Guid.Empty, headid);

            // ToList materializes the active list before matching by ID in memory. SingleOrDefault
            // yields null if the saved header is missing and throws if two headers share the ID.
            DocHeader documentHeader = (from e in Context.AllSpecifications(s => s.DocHeader.IsDeleted == false).ToList()
                                        select e.DocHeader).SingleOrDefault(e => e.ID == headid);

            Assert.IsNotNull(documentHeader);
            Assert.AreEqual("Test1_Add", documentHeader.Name);

            // Runs only when every assertion above passes, because a failing Assert throws before
            // this line.
            TestDomainHelper.DeleteDoc(d);
        }

        [TestMethod]
        public void JournalManager_OpenDocumentSpecificDocument()
        {
            var d = Context.CreateSpecification("Новый");
            d.DocHeader.Name = "Test1";
            // Unlike the header ID above, the document ID is taken before saving, so this relies
            // on CreateSpecification assigning it. MarkDelete asserts the same thing explicitly.
            Guid id = d.ID;
            Context.SaveSpecification(d);


            Specification doc = Context.LoadSpecification(id);

            Assert.AreEqual("Test1", doc.DocHeader.Name);

            TestDomainHelper.DeleteDoc(d);
        }

        [TestMethod]
        public void JournalManager_MarkDelete()
        {
            Specification doc = Context.CreateSpecification("Новый");
            doc.DocHeader.Name = "TestDeleteDoc";

            Assert.AreNotEqual(Guid.Empty, doc.ID);
            Context.SaveSpecification(doc);

            var head = doc.DocHeader;

            Assert.IsNotNull(head);

            Guid headerdid = head.ID;

            Assert.AreNotEqual(Guid.Empty, headerdid);

            // Deletion is a flag, not a removal: the header stays retrievable by ID with IsDeleted
            // set, as the direct read below shows.
            Context.MarkDocumentDelete(doc);

            // Reads the header straight from a generic repository on a unit of work from Session,
            // bypassing the journal filters that would hide it.
            DocHeader docHeaderDeleted = Session.UnitOfWork().GenericRepository<DocHeader>().GetById(headerdid);

            Assert.IsNotNull(docHeaderDeleted);
            Assert.AreEqual(headerdid, docHeaderDeleted.ID);
            Assert.IsTrue(docHeaderDeleted.IsDeleted, "Doc must be deleted here");

            // b. Select from active 

            DocHeader activeHeader = (from e in Context.AllSpecifications(d => d.DocHeader.IsDeleted == false)
                                      select e.DocHeader).SingleOrDefault(e => e.ID == headerdid);

            // A null result shows the flagged header is excluded from the active journal, though
            // the repository still returns it by ID.
            Assert.IsNull(activeHeader);
        }

        /// <summary>
        /// Copy Doc Format DT test
        /// </summary>
        [TestMethod]
        public void JournalManager_CloneDocumentDT()
        {
            // Expected invoice cost of every source item after cloning; it equals the 20 passed to
            // each CreateProduct call below.
            int newCost = 20;

            FormatDt doc = Context.CreateFormatDt("Новый");

            doc.DocHeader.Name = "INIT_DOC";
            doc.DocHeader.Comment = "123";

            // One country, looked up by code, and the first catalog currency are shared by all
            // three products. First throws if the currency catalog is empty.
            var c = Session.Catalogs.Country.GetByCode("004");

            var cur = Session.Catalogs.Currency.GetAll().First();

            doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", c, 20, cur));
            doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", c, 20, cur));
            doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400", c, 20, cur));

            Context.SaveFormatDt(doc);

            Guid fixId = doc.ID;

            // The copy keeps the header name, per the assertion below, but after saving it must
            // have an ID different from fixId.
            FormatDt clone = Context.CreateDocumentCopy(doc);

            Assert.AreEqual("INIT_DOC", clone.DocHeader.Name);


            // Overwrites every item of the copy. If the copy shared item objects or rows with the
            // source, the reload below would show these values instead of the originals.
            foreach (var p in clone.Items)
            {
                p.TnvedCode = "2200";
                p.InvoiceCost = 0;
            }

            Context.SaveFormatDt(clone);

            Assert.AreNotEqual(fixId, clone.ID);

            // Reloads the source by its fixed ID after the copy is saved, so the checks read
            // stored state rather than the in-memory objects.
            FormatDt beforClone = Context.LoadFormatDt(fixId);

            Assert.AreEqual("INIT_DOC", beforClone.DocHeader.Name);

            foreach (var p in beforClone.Items)
            {
                Assert.AreEqual("2208201400", p.TnvedCode);
                Assert.AreEqual(newCost, p.InvoiceCost);
            }
        }

        [TestMethod]
        public void JournalManager_CloneDocumentSpecific()
        {
            int newCost = 20;

            var doc = Context.CreateSpecification("Новый");

            doc.DocHeader.Name = "INIT_DOC";

            var c = Session.Catalogs.Country.GetByCode("004");

            var cur = Session.Catalogs.Currency.GetAll().First();

            doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", c, 20, cur));
            doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", c, 20, cur));
            doc.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400", c, 20, cur));

            Context.SaveSpecification(doc);

            Guid fixId = doc.ID;

            Specification clone = Context.CreateDocumentCopy(doc);

            Assert.AreEqual("INIT_DOC", clone.DocHeader.Name);

            // Unlike the format test, the copy is saved unmodified, so this only checks that it
            // gets its own ID and that the source keeps its name and items.
            Context.SaveSpecification(clone);
            Assert.AreNotEqual(fixId, clone.ID);

            Specification beforClone = Context.LoadSpecification(fixId);

            Assert.AreEqual("INIT_DOC", beforClone.DocHeader.Name);

            foreach (var p in beforClone.Items)
            {
                Assert.AreEqual("2208201400", p.TnvedCode);
                Assert.AreEqual(newCost, p.InvoiceCost);
            }
        }
    }
}
