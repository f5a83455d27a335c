/*
 * Tests how a product's G44 document list turns into invoice text and back. Reading
 * InvoiceDocumentsText joins a product's own G44 entries in list order; the "03011" entry in these
 * fixtures is left out. G44InvoiceDocuments.GetReportText gives a specification product the text
 * of the nearest parent that has entries. ExcelReport.SaveReport writes that text into an extra
 * column. Assigning InvoiceDocumentsText parses the text, replaces only the invoice entries, sets
 * the document's IsChanged flag, and rejects a bad date without changing anything.
 */
using ClosedXML.Excel;
using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.IO;
using System.Linq;

namespace DALRETRO.Tests.Vsklad
{
    /// <summary>
    /// Each test builds its products in memory and links them with Key/ParentKey inside one
    /// Document; only the Excel test touches the file system.
    /// </summary>
    [TestClass]
    public class G44InvoiceDocumentsTests
    {
        /// Воспроизводит сценарий без искусственного доведения числа строк до реального отчёта.
        [TestMethod]
        public void GroupedProduct_ShowsDeclarationDocumentsWithoutChangingSpecificationInvoice()
        {
            int goodsQuantity = 8;
            var document = new Document();
            var groupedProduct = new Product
            {
                Key = 10,
                ProductType = VskladProductType.DTTotalProduct,
                Document = document,
                GoodsQuantity = goodsQuantity,
            };
            var specificationProduct = new Product
            {
                Key = 11,
                ParentKey = 10,
                ProductType = VskladProductType.SpecificationProduct,
                Document = document,
                InvoiceNumber = "INV-40",
                InvoiceDate = new DateTime(2026, 2, 9),
                GoodsQuantity = goodsQuantity,
            };
            groupedProduct.G44Data.List.Add(new G44Item
            {
                DocumentCode = "04021",
                DocumentNum = "INV-40",
                DocumentDate = new DateTime(2026, 2, 9),
            });
            groupedProduct.G44Data.List.Add(new G44Item
            {
                DocumentCode = "04021",
                DocumentNum = "INV-41",
                DocumentDate = new DateTime(2026, 2, 9),
            });
            groupedProduct.G44Data.List.Add(new G44Item
            {
                DocumentCode = "04025",
                DocumentNum = "INV-42",
                DocumentDate = new DateTime(2026, 2, 10),
            });
            groupedProduct.G44Data.List.Add(new G44Item { DocumentCode = "03011", DocumentNum = "CONTRACT" });
            // Both products belong to one document, where ParentKey 10 on the specification points
            // at the grouped product with Key 10.
            document.Products.Add(groupedProduct);
            document.Products.Add(specificationProduct);

            Assert.AreEqual(
                "04021 INV-40 ОТ 09.02.2026, 04021 INV-41 ОТ 09.02.2026, 04025 INV-42 ОТ 10.02.2026",
                groupedProduct.InvoiceDocumentsText);
            Assert.AreEqual(string.Empty, specificationProduct.InvoiceDocumentsText);
            string reportText = G44InvoiceDocuments.GetReportText(specificationProduct);
            // All(reportText.Contains) passes each number to string.Contains as a method group.
            // Each number must appear, but the separators are not checked here.
            Assert.IsTrue(new[] { "INV-40", "INV-41", "INV-42" }.All(reportText.Contains));
            Assert.IsFalse(reportText.Contains("CONTRACT"));
            // Reading the text and building the report leave the specification's scalar invoice
            // number, date and quantity as they were set.
            Assert.AreEqual("INV-40", specificationProduct.InvoiceNumber);
            Assert.AreEqual(new DateTime(2026, 2, 9), specificationProduct.InvoiceDate);
            Assert.AreEqual<decimal?>(8, specificationProduct.GoodsQuantity);
            // Pins the numeric values of the two parameter enum members, so renumbering them makes
            // this test fail.
            Assert.AreEqual(53, (int)VskladParameterType.InvoiceNumber);
            Assert.AreEqual(54, (int)VskladParameterType.InvoiceDate);
        }

        /// Документы самого товара не заменяются скалярами выбранной ведомости (SPEC-заявки 20261212, 20261213).
        [TestMethod]
        public void StandaloneProduct_UsesOwnDocuments_AndNeverInventsOneFromScalar()
        {
            var product = new Product
            {
                ProductType = VskladProductType.DTTotalProduct,
                InvoiceNumber = "LEGACY",
                InvoiceDate = new DateTime(2026, 2, 9),
            };

            // A scalar InvoiceNumber with no G44 entries gives empty text, so the scalar is never
            // used as a fallback document.
            Assert.AreEqual(string.Empty, product.InvoiceDocumentsText);

            product.G44Data.List.Add(new G44Item
            {
                DocumentCode = "04025",
                DocumentNum = "INV-1",
                DocumentDate = new DateTime(2026, 2, 9),
            });
            product.G44Data.List.Add(new G44Item
            {
                DocumentCode = "04021",
                DocumentNum = "INV-2",
                DocumentDate = new DateTime(2026, 2, 10),
            });

            // The "04025" entry comes first because the text follows list order, not the document
            // code or the date.
            Assert.AreEqual("04025 INV-1 ОТ 09.02.2026, 04021 INV-2 ОТ 10.02.2026", product.InvoiceDocumentsText);
            Assert.IsFalse(product.InvoiceDocumentsText.Contains("LEGACY"));
            // Reading the text leaves the scalar field untouched.
            Assert.AreEqual("LEGACY", product.InvoiceNumber);
        }

        /// Registry не входит в ITemplateReport: SaveReport только добавляет строку после существующего списка.
        [TestMethod]
        public void ExcelReport_AppendsInvoiceDocumentsToExistingTemplateWithoutChangingIt()
        {
            var document = new Document();
            var groupedProduct = new Product
            {
                Key = 1,
                ProductType = VskladProductType.DTTotalProduct,
                Document = document,
            };
            var specification = new Product
            {
                Key = 2,
                ParentKey = 1,
                ProductType = VskladProductType.SpecificationProduct,
                Document = document,
                InvoiceNumber = "SPEC-INV",
            };
            groupedProduct.G44Data.List.Add(new G44Item { DocumentCode = "04021", DocumentNum = "DT-INV-1" });
            groupedProduct.G44Data.List.Add(new G44Item { DocumentCode = "04025", DocumentNum = "DT-INV-2" });
            document.Products.Add(groupedProduct);
            document.Products.Add(specification);
            // The template has a single parameter column, so the appended invoice column lands in
            // column 2.
            var template = new ReportTemplate { Name = "Сохранённый шаблон" };
            template.Parameters.Add(new ParameterInfo
            {
                Parameter = VskladParameterType.InvoiceNumber,
                Name = "Номер инвойса",
            });
            string path = Path.Combine(Path.GetTempPath(), "dalretro_invoice_report_" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                ExcelReport.SaveReport(document, template, path);
                using (var workbook = new XLWorkbook(path))
                {
                    IXLWorksheet worksheet = workbook.Worksheet("Отчет");
                    // Row 8 holds the headers and row 9 the specification's data. Column 1 comes
                    // from the template and column 2 is the appended G44 column.
                    Assert.AreEqual("Номер инвойса", worksheet.Cell(8, 1).GetString());
                    Assert.AreEqual("Инвойсы товара ДТ (гр. 44)", worksheet.Cell(8, 2).GetString());
                    // The specification row shows its own scalar in the template column and its
                    // parent's documents in the appended column.
                    Assert.AreEqual("SPEC-INV", worksheet.Cell(9, 1).GetString());
                    Assert.AreEqual(
                        "04021 DT-INV-1, 04025 DT-INV-2",
                        worksheet.Cell(9, 2).GetString());
                    // An empty column 3 shows that exactly one column is appended.
                    Assert.IsTrue(worksheet.Cell(8, 3).IsEmpty());
                }
                // SaveReport не мутирует persisted Registry.
                Assert.AreEqual(1, template.Parameters.Count);
            }
            finally
            {
                if (File.Exists(path)) File.Delete(path);
            }
        }

        /// Строгое правило ведомости: документы берутся из одной ближайшей ДТ, а не из новейшей перекрытой ДТ.
        [TestMethod]
        public void ListGoods_UsesNearestDeclarationRowForSpecificationReport()
        {
            var document = new Document();
            // A three-level chain: declaration (Key 1), list of goods (Key 2, parent 1), and
            // specification (Key 3, parent 2). Both upper levels have their own entries.
            var declaration = new Product { Key = 1, ProductType = VskladProductType.DTProduct, Document = document };
            var listGoods = new Product
            {
                Key = 2,
                ParentKey = 1,
                ProductType = VskladProductType.LIST_GOODS,
                Document = document,
            };
            var specification = new Product
            {
                Key = 3,
                ParentKey = 2,
                ProductType = VskladProductType.SpecificationProduct,
                Document = document,
            };
            declaration.G44Data.List.Add(new G44Item { DocumentCode = "04021", DocumentNum = "TOTAL" });
            listGoods.G44Data.List.Add(new G44Item { DocumentCode = "04021", DocumentNum = "SUB" });
            document.Products.Add(declaration);
            document.Products.Add(listGoods);
            document.Products.Add(specification);

            Assert.AreEqual("04021 TOTAL", declaration.InvoiceDocumentsText);
            Assert.AreEqual("04021 SUB", listGoods.InvoiceDocumentsText);
            Assert.AreEqual(string.Empty, specification.InvoiceDocumentsText);
            // The specification gets "SUB" from its direct parent and not "TOTAL" from the top
            // declaration: the nearest level with entries wins.
            Assert.AreEqual("04021 SUB", G44InvoiceDocuments.GetReportText(specification));
        }

        /// Сохранение явно выбранной ДТ/ведомости, dirty-флаг, Zip и устаревший скаляр без документов.
        [TestMethod]
        public void EditingDeclarationList_UpdatesG44AndDirtyState_WithoutChangingOtherDocumentsOrSpecification()
        {
            var document = new Document();
            var grouped = new Product { Key = 1, ProductType = VskladProductType.DTTotalProduct, Document = document };
            var specification = new Product
            {
                Key = 2,
                ParentKey = 1,
                ProductType = VskladProductType.SpecificationProduct,
                Document = document,
                InvoiceNumber = "OLD-SCALAR",
            };
            var attachment = new G44Item { DocumentCode = "03011", DocumentNum = "CONTRACT" };
            grouped.G44Data.List.Add(attachment);
            grouped.G44Data.List.Add(new G44Item
            {
                DocumentCode = "04021",
                DocumentNum = "OLD",
                DocumentDate = new DateTime(2025, 3, 4),
            });
            document.Products.Add(grouped);
            document.Products.Add(specification);
            document.IsChanged = false;

            // The first number contains slashes and is kept whole, and each "ОТ dd.MM.yyyy" tail
            // becomes DocumentDate. The old "04021 OLD" entry is not carried over.
            grouped.InvoiceDocumentsText =
                "04021 1551032/25/03/FV/0000020 ОТ 04.03.2025, 04025 NEXT ОТ 05.03.2025";

            Assert.IsTrue(document.IsChanged);
            // The non-invoice entry stays at index 0 as the same instance. The count of 3 is that
            // entry plus the two parsed ones, so the parsed entries follow it.
            Assert.AreSame(attachment, grouped.G44Data.List[0]);
            Assert.AreEqual(3, grouped.G44Data.List.Count);
            Assert.AreEqual("04025", grouped.G44Data.List[2].DocumentCode);
            Assert.AreEqual("NEXT", grouped.G44Data.List[2].DocumentNum);
            Assert.AreEqual(new DateTime(2025, 3, 5), grouped.G44Data.List[2].DocumentDate);
            Assert.AreEqual("OLD-SCALAR", specification.InvoiceNumber);

            // Copying only the serialized G44 string into a fresh product reproduces the same
            // text, which shows the text is derived entirely from G44.
            var productFromZip = new Product { ProductType = VskladProductType.DTTotalProduct, G44 = grouped.G44 };
            Assert.AreEqual(grouped.InvoiceDocumentsText, productFromZip.InvoiceDocumentsText);

            document.IsChanged = false;
            // Assigning empty text removes every invoice entry but keeps the "03011" entry, and
            // still marks the document as changed.
            grouped.InvoiceDocumentsText = string.Empty;
            Assert.IsTrue(document.IsChanged);
            Assert.AreEqual(string.Empty, grouped.InvoiceDocumentsText);
            Assert.AreSame(attachment, grouped.G44Data.List.Single());
        }

        /// Неверная дата отвергается до записи: значения начала строки не могут "частично сохраниться".
        [TestMethod]
        public void InvalidInvoiceText_DoesNotPartiallyChangeG44()
        {
            var product = new Product { ProductType = VskladProductType.DTTotalProduct };
            product.G44Data.List.Add(new G44Item { DocumentCode = "04021", DocumentNum = "ORIGINAL" });
            string original = product.G44;

            bool rejected = false;
            try
            {
                // The first entry is valid and the second has an impossible date. A
                // FormatException rejects the whole assignment, so the first entry is not written
                // either.
                product.InvoiceDocumentsText =
                    "04021 CHANGED ОТ 04.03.2025, 04025 BAD ОТ 99.99.2025";
            }
            catch (FormatException)
            {
                rejected = true;
            }

            Assert.IsTrue(rejected);
            Assert.AreEqual(original, product.G44);
        }

        /// В номере есть запятая — реальный формат "PART1, PART2" (TEST 20261006, стр. 2/3).
        /// Редактор уже был выбран пользователем; здесь проверяется именно значение ячейки, не окно выбора.
        [TestMethod]
        public void InvoiceNumberWithComma_RoundTripsThroughTextEditor()
        {
            var product = new Product { ProductType = VskladProductType.DTTotalProduct };
            product.G44Data.List.Add(new G44Item { DocumentCode = "04021", DocumentNum = "PART, A" });

            string shown = product.InvoiceDocumentsText;
            // A comma inside a number is shown escaped as "\," (a verbatim string here), so it is
            // not read as the separator between entries.
            Assert.AreEqual(@"04021 PART\, A", shown);
            // On parsing, the escaped comma is restored into the number and only the unescaped ",
            // " splits the entries, which gives two entries.
            product.InvoiceDocumentsText = shown + ", 04025 NEXT";

            Assert.AreEqual("PART, A", product.G44Data.List[0].DocumentNum);
            Assert.AreEqual("NEXT", product.G44Data.List[1].DocumentNum);
        }
    }
}
