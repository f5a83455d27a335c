/*
 * Round-trips a long MarkingCodes value through the database. The test builds a FormatDt holding
 * one Product with 310 generated codes (4648 characters), saves it via Context, reloads it and
 * compares the text in full. In finally, a saved document is unlocked and then deleted, so no test
 * data is left behind even when an assertion fails.
 */
using System;
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.OpenXML
{
    /// <summary>
    /// Сквозная проверка: длинное значение «Коды маркировки» сохраняется в nvarchar(max) и читается без обрезания.
    /// </summary>
    [TestClass]
    public class MarkingCodesPersistenceTests : BaseDbTest
    {
        private static string BuildCodes(int count)
        {
            return string.Join(", ", Enumerable.Range(0, count).Select(i => (4871495600000L + i).ToString()));
        }

        [TestMethod]
        public void FormatDt_MarkingCodesLongerThan2500_RoundTripsThroughDatabaseWithoutLoss()
        {
            var markingCodes = BuildCodes(310);
            Assert.IsTrue(markingCodes.Length > 2500, "Тестовое значение должно превышать старое ограничение в 2500 символов.");

            var doc = new FormatDt
                      {
                          DocHeader = new DocHeader { Name = "test marking codes", User = Context.CurrentUser, EventDate = DateTime.Now }
                      };
            doc.Items = new ProductItems(doc.DocHeader, true);
            doc.Items.Add(new Product { MarkingCodes = markingCodes });

            // docId stays Guid.Empty until SaveFormatDt returns, so the cleanup below runs only
            // for a document that was actually saved.
            var docId = Guid.Empty;
            try
            {
                Context.SaveFormatDt(doc);
                docId = doc.DocHeader.ID;

                var loaded = Context.LoadFormatDt(doc.ID);

                Assert.IsNotNull(loaded);
                Assert.AreEqual(1, loaded.Items.Count);
                Assert.AreEqual(markingCodes, loaded.Items[0].MarkingCodes, "Коды маркировки должны сохраняться и читаться целиком, без обрезания.");
            }
            finally
            {
                if (docId != Guid.Empty)
                {
                    // The document is unlocked first and deleted afterwards, in that order.
                    Context.UnlockDocument(doc.DocHeader);
                    Context.DeleteDocumentFromDb(docId, "FormatDT");
                }
            }
        }
    }
}
