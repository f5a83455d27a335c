/*
 * Tests that a format document made from a saved specification, either by its ID or from the
 * loaded specification object, gets its own ID and carries over the specification's two products
 * in the same order. CreateAndSaveSpecificDoc gives each test a fresh saved specification. The
 * tests then save, reload and edit the format to check that the copied products persist.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Tests.Domain
{
    // Тестирование связи документов
    // Создание формата из спецификации
    [TestClass]
    public class DocumentLinkerTest : BaseDbTest
    {
        // Создание документа на вход для тестов
        private static Guid CreateAndSaveSpecificDoc()
        {
            // Each call builds and saves a new specification named Doc_TO_LINK with two products,
            // Test1 then Test2, so every test starts from its own record. The tests below rely on
            // this order when they index Items[0] and Items[1].
            Specification specSave = AppServices.Context.CreateSpecification("Новый");
            specSave.DocHeader.Name = "Doc_TO_LINK";

            Product newProd = new Product { ID = Guid.NewGuid(), Article = "Test1" };
            specSave.DocHeader.Products.Add(newProd);

            Product newProd2 = new Product { ID = Guid.NewGuid(), Article = "Test2" };
            specSave.DocHeader.Products.Add(newProd2);

            // Saving is what assigns the ID; the assert below fails the calling test if the ID is
            // still Guid.Empty.
            AppServices.Context.SaveSpecification(specSave);

            Guid specid = specSave.ID;
            Assert.AreNotEqual(Guid.Empty, specid, "ID не присвоился!");
            return specSave.ID;
        }
        
        #region CreateNewFormatDTbyDocID
        // Создание формата из спецификации путём передачи ID спецификации на вход
        [TestMethod]
        public void DocumentLinker_CreateNewFormatDTbyDocIDTest()
        {
            Guid specid = CreateAndSaveSpecificDoc();
            // The format must get a new ID rather than reuse the specification's, while the
            // products are copied in their original order.
            FormatDt formatDt = AppServices.Context.CreateNewFormatDTbyDocId(specid);
            Assert.IsNotNull(formatDt);
            Assert.AreNotEqual(specid, formatDt.ID);
            // The count is read through DocHeader.Products while the articles are read through
            // Items, so the test expects both to expose the same list.
            Assert.AreEqual(2, formatDt.DocHeader.Products.Count);
            Assert.AreEqual("Test1", formatDt.Items[0].Article);
            Assert.AreEqual("Test2", formatDt.Items[1].Article);
        }

        // Создание формата из спецификации путём передачи ID спецификации на вход + сохранение в БД
        [TestMethod]
        public void DocumentLinker_CreateNewFormatDTbyDocID_SaveTest()
        {
            FormatDt formatDt = AppServices.Context.CreateNewFormatDTbyDocId(CreateAndSaveSpecificDoc());
            // The format is saved before its ID is read, and the reload below checks that the
            // copied products were persisted and not only held in memory.
            AppServices.Context.SaveFormatDt(formatDt);

            Guid id = formatDt.ID;
            Assert.AreNotEqual(Guid.Empty, id);

            FormatDt loadedFormatDt = AppServices.Context.LoadFormatDt(id);

            Assert.IsNotNull(loadedFormatDt);
            Assert.AreEqual(2, loadedFormatDt.Items.Count);
            Assert.AreEqual("Test1", loadedFormatDt.Items[0].Article);
            Assert.AreEqual("Test2", loadedFormatDt.Items[1].Article);
        }

        // Создание формата из спецификации путём передачи ID спецификации на вход + изменение данных в сохранённом формате
        [TestMethod]
        public void DocumentLinker_CreateNewFormatDTbyDocID_ChangeTest()
        {
            FormatDt formatDt = AppServices.Context.CreateNewFormatDTbyDocId(CreateAndSaveSpecificDoc());
            AppServices.Context.SaveFormatDt(formatDt);

            Guid id = formatDt.ID;
            Assert.AreNotEqual(Guid.Empty, id);

            FormatDt loadedFormatDt = AppServices.Context.LoadFormatDt(id);
            loadedFormatDt.Items[0].Article = "CHANGED TEXT1";
            loadedFormatDt.Items[1].Article = "CHANGED TEXT2";
            // Saving the reloaded object a second time must update the existing records under the
            // same ID, which the third load checks.
            AppServices.Context.SaveFormatDt(loadedFormatDt);

            FormatDt loadedSavedFormatDt = AppServices.Context.LoadFormatDt(id);
            
            Assert.AreEqual("CHANGED TEXT1", loadedSavedFormatDt.Items[0].Article);
            Assert.AreEqual("CHANGED TEXT2", loadedSavedFormatDt.Items[1].Article);
        }

        #endregion



        #region CreateNewFormatDTbyDoc
        // Создание формата из спецификации путём передачи  target спецификации на вход + сохранение в БД
        [TestMethod]
        public void DocumentLinker_CreateNewFormatDTbyDoc_SaveTest()
        {
            Guid specid = CreateAndSaveSpecificDoc();

            // This variant passes a loaded specification object instead of an ID, so the
            // specification is read back from the database before the format is created from it.
            FormatDt formatDt = AppServices.Context.CreateNewFormatDTbyDoc(AppServices.Context.LoadSpecification(specid));
            AppServices.Context.SaveFormatDt(formatDt);
            
            Assert.IsNotNull(formatDt);
            Assert.AreNotEqual(Guid.Empty, formatDt.ID);
            Assert.AreNotEqual(specid, formatDt.ID);
            Assert.AreEqual(2, formatDt.Items.Count);
            Assert.AreEqual("Test1", formatDt.Items[0].Article);
            Assert.AreEqual("Test2", formatDt.Items[1].Article);
        }
        #endregion
    }
}
