/*
 * Tests for the warehouse document tools: payment allocation and its calculated mark, the mapping
 * of the warehouse model to store tables, and the spread of a declaration line's invoice cost over
 * its specification lines. Each test except the model test builds a document with CreateDocument
 * and calls a static VskladContext method on it. It then checks product fields that it picks by
 * their position in document.Products.
 */
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Linq;

namespace DALRETRO.Tests.Vsklad
{
    [TestClass]
    public class VskladDocumentToolsTests
    {
        /// <summary>
        /// Products are added in order, so position 0 is the declaration line (Key 1, PaymentDuty
        /// 90) and position i + 1 is specification line i (Key i + 2, ParentKey 1, number i + 1,
        /// Brutto 1).
        /// </summary>
        private static Document CreateDocument(decimal dtInvoiceCost, params decimal[] specInvoiceCosts)
        {
            var document = new Document();
            document.Products.Add(new Product { Key = 1, ProductType = VskladProductType.DTProduct, Document = document, InvoiceCost = dtInvoiceCost, PaymentDuty = 90 });
            for (int i = 0; i < specInvoiceCosts.Length; i++)
            {
                document.Products.Add(new Product
                {
                    Key = i + 2, ParentKey = 1, ProductType = VskladProductType.SpecificationProduct, Document = document,
                    SpecificationProductNumber = i + 1, InvoiceCost = specInvoiceCosts[i], Brutto = 1,
                });
            }
            return document;
        }

        /// Распределение ставит признак "платежи рассчитаны"; правка основы распределения его снимает.
        [TestMethod]
        public void AllocatePayments_SetsCalculatedMark_AndAChangedBaseClearsIt()
        {
            Document document = CreateDocument(90, 30, 60);
            // The tracker is attached before allocation and stays in scope until Brutto is changed
            // at the end of the test.
            var tracker = new IsCalculatedPaymentsTracker(document);

            // The asserted 60 for the second specification line matches the duty 90 shared in the
            // 30:60 ratio of the lines' invoice costs: 90 × 60 / 90 = 60.
            VskladContext.AllocatePayments(document, AllocateDiffMode.Approximated);

            Assert.IsTrue(document.IsCalculatedPayments);
            // The values allocation writes to the positions do not count as a change of its base.
            Assert.AreEqual<decimal?>(60, document.Products.ElementAt(2).PaymentDuty);

            // Brutto is edited after allocation, so the mark must drop on a later edit and not
            // only during allocation.
            document.Products.ElementAt(1).Brutto = 2;
            Assert.IsFalse(document.IsCalculatedPayments);
        }

        /// Модель документов склада строится без соединения: Product и Document не могут стоять в общей модели программы.
        [TestMethod]
        public void VskladModel_BuildsWithDocumentsAndTheirProducts()
        {
            System.Data.Entity.Infrastructure.DbCompiledModel model = VskladDbContext.GetModel();

            // The SqlConnection has no connection string; it only lets an ObjectContext expose the
            // model's metadata, and no query is run.
            using (var context = model.CreateObjectContext<ObjectContext>(new System.Data.SqlClient.SqlConnection()))
            {
                // Maps each entity type name to "schema.table" of its mapping fragment. Single
                // throws if an entity set maps to more than one table.
                var tables = context.MetadataWorkspace.GetItems<EntityContainerMapping>(DataSpace.CSSpace).Single().EntitySetMappings
                    .ToDictionary(m => m.EntitySet.ElementType.Name, m => m.EntityTypeMappings.SelectMany(t => t.Fragments)
                        .Select(f => f.StoreEntitySet.Schema + "." + f.StoreEntitySet.Table).Single());
                Assert.AreEqual("Invoice.Documents", tables[nameof(Document)]);
                Assert.AreEqual("Invoice.Products", tables[nameof(Product)]);
            }
        }

        /// Фактурная стоимость ДТ раскладывается по строкам спецификации; остаток округления — в последнюю строку.
        [TestMethod]
        public void ApplyInvoiceCostDT_SpreadsCostOverSpecificationLines_LastTakesRoundingRest()
        {
            // 100 over three equal lines: 100 / 3 rounds to 33.33 for the first two, and the last
            // takes 100 − 66.66 = 33.34.
            Document document = CreateDocument(100, 1, 1, 1);

            VskladContext.ApplyInvoiceCostDT(document);

            var products = document.Products.ToList();
            Assert.AreEqual<decimal?>(33.33m, products[1].InvoiceCost);
            Assert.AreEqual<decimal?>(33.33m, products[2].InvoiceCost);
            Assert.AreEqual<decimal?>(33.34m, products[3].InvoiceCost);
            // The declaration line's own cost stays at 100.
            Assert.AreEqual<decimal?>(100, products[0].InvoiceCost);
        }
    }
}
