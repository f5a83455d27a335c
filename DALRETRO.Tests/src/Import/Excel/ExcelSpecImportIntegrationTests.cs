/*
 * Runs client-shaped workbooks end to end. A sheet is loaded into an ExDataTable, column letters
 * are bound to ParameterType values, the table is validated, and ImportDocument turns it into a
 * FormatDt whose Product items are compared with expected values. Two tests read stored customer
 * fixtures through ImportCustomerSheet and take their expectations from the arrays in
 * ExcelLoaderCustomerFilesTests, indexed by serial number. The third test builds an in-memory
 * workbook with ClientLikeInvoice and the Goods table. The class derives from BaseDbTest because
 * TnvedTree is resolved from the registry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DALRETRO.AppServices.Import;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// End-to-end: package → loader → таблица → <see cref="ImportDocument"/> →
    /// <see cref="FormatDt"/> → товары.
    ///
    /// These are the shapes of real client files, brought down to a reproducible
    /// fixture. TN VED codes are resolved through the registry, so they need the database.
    /// </summary>
    [TestClass]
    public class ExcelSpecImportIntegrationTests : BaseDbTest
    {
        /// <summary>
        /// Loads a customer sheet, drops the rows past the goods, binds columns to
        /// parameters, validates and imports it. Validation errors of the bound cells
        /// are returned in <paramref name="errors"/>.
        /// </summary>
        private static FormatDt ImportCustomerSheet(string file, string sheet, int goods,
                                                    Dictionary<string, ParameterType> mapping,
                                                    out List<string> errors)
        {
            // The sheet is named explicitly, so the result does not depend on which sheet the
            // workbook marks as default.
            ExDataTable table = ExcelLoaderHarness.Load(ExcelLoaderCustomerFilesTests.Fixture(file), sheet).Table;

            // Rows are deleted from the end down to index goods + 1, leaving row 0 (the header)
            // and rows 1 through goods. With goods = 23, indices 0 to 23 remain. Walking backwards
            // keeps the indices still to be visited unchanged while rows are deleted.
            for (int i = table.Rows.Count - 1; i > goods; i--)
                table.Rows[i].Delete();

            foreach (KeyValuePair<string, ParameterType> binding in mapping)
                ((ExDataColumn)table.Columns[binding.Key]).ParameterInfo = new ParameterInfo { ParameterType = binding.Value };

            table.StartRowImport = 2;     // Excel row 1 holds the header
            // Validate runs after the bindings and StartRowImport are set. The error state read
            // next is whatever it leaves in each cell's CellDataType.
            table.Validate();

            errors = new List<string>();
            // The loop starts at index 1 to skip the header. The reported address uses row + 1 to
            // match Excel numbering, so an error in column C at index 4 is reported as C5='value':
            // message.
            for (int row = 1; row < table.Rows.Count; row++)
            {
                foreach (string column in mapping.Keys)
                {
                    var value = (CellDataType)table.Rows[row][column];
                    if (value.ErrortType == ErrortType.Error)
                        errors.Add(column + (row + 1) + "='" + value.StrValue + "': " + value.ErrorContent);
                }
            }

            // The ImportDocument is disposed as soon as the FormatDt is created, and the callers
            // use the returned FormatDt after that.
            using (var document = new ImportDocument(table))
                return document.CreateFormatDt(false);
        }

        [TestMethod]
        [TestCategory("Integration")]
        public void CustomerFileWithoutBookViews_ImportsIntoSpecificationForDt()
        {
            List<string> errors;
            FormatDt dt = ImportCustomerSheet(
                "ВЭД_CALTAVEL_ВЕСА_МЕСТА_ИСПРАВЛЕНО.xlsx", "Лист1", 23,
                new Dictionary<string, ParameterType>
                {
                    { "A", ParameterType.Position },
                    { "B", ParameterType.Name },
                    { "C", ParameterType.TnvedCode },
                    { "F", ParameterType.QtyTranspUnit },
                    { "G", ParameterType.QtyTransp },
                    { "I", ParameterType.Netto },
                    { "J", ParameterType.Brutto },
                },
                out errors);

            // The joined cell errors become the assertion message, so a failure names every bad
            // cell.
            Assert.AreEqual(0, errors.Count, string.Join("; ", errors));

            // Items are sorted by the numeric value of SerialNum so that index i lines up with the
            // expected arrays. Numeric order puts 10 after 9, not after 1, and int.Parse throws on
            // a non-integer serial number.
            var items = dt.Items.Cast<Product>().OrderBy(p => int.Parse(p.SerialNum)).ToList();
            Assert.AreEqual(23, items.Count);

            for (int i = 0; i < items.Count; i++)
            {
                Product item = items[i];
                string context = "товар " + (i + 1);

                Assert.AreEqual((i + 1).ToString(), item.SerialNum, context);
                Assert.AreEqual(ExcelLoaderCustomerFilesTests.AndrewQty[i], item.QtyTransp, context);

                // A null Unit means the unit code taken from column F was not resolved.
                Assert.IsNotNull(item.Unit, context + ": единица '" + ExcelLoaderCustomerFilesTests.AndrewUnits[i] + "' не найдена");
                Assert.AreEqual(ExcelLoaderCustomerFilesTests.AndrewUnits[i], item.Unit.Code, context);

                Assert.AreEqual(ExcelLoaderCustomerFilesTests.AndrewTnved[i], item.TnvedCode, context);
                // The twenty-third item's TN VED code is not expected in the registry.
                if (i < 22)
                    Assert.IsNotNull(item.TnvedTree, context + ": код " + item.TnvedCode + " не найден в справочнике ТН ВЭД");
            }

            // These are the net and gross totals over all 23 items, with a missing weight counted
            // as zero.
            Assert.AreEqual(4190.278m, items.Sum(p => p.Netto ?? 0m));
            Assert.AreEqual(5621.5m, items.Sum(p => p.Brutto ?? 0m));
        }

        [TestMethod]
        [TestCategory("Integration")]
        public void CustomerFileWithMalformedExternalLinks_ImportsIntoSpecificationForDt()
        {
            List<string> errors;
            FormatDt dt = ImportCustomerSheet(
                "Эксель для Д-СЕКТОР PO57 FTK 40 BBU.xlsx", "Д-СЕКТОР", 13,
                new Dictionary<string, ParameterType>
                {
                    { "A", ParameterType.Position },
                    { "E", ParameterType.PartNumber },
                    { "G", ParameterType.TnvedCode },
                    { "H", ParameterType.Name },
                    { "I", ParameterType.QtyTransp },
                    { "J", ParameterType.QtyTranspUnit },
                    { "K", ParameterType.Cost },
                },
                out errors);

            Assert.AreEqual(0, errors.Count, string.Join("; ", errors));

            var items = dt.Items.Cast<Product>().OrderBy(p => int.Parse(p.SerialNum)).ToList();
            Assert.AreEqual(13, items.Count);

            for (int i = 0; i < items.Count; i++)
            {
                Product item = items[i];
                string context = "товар " + (i + 1);

                // Column E, bound as PartNumber, appears on the product as Article. Column K,
                // bound as Cost, is compared with the Po57Sum values.
                Assert.AreEqual(ExcelLoaderCustomerFilesTests.Po57PartNumbers[i], item.Article, context);
                Assert.AreEqual(ExcelLoaderCustomerFilesTests.Po57Tnved[i], item.TnvedCode, context);
                Assert.IsNotNull(item.TnvedTree, context + ": код " + item.TnvedCode + " не найден в справочнике ТН ВЭД");
                Assert.IsNotNull(item.Unit, context);
                Assert.AreEqual(ExcelLoaderCustomerFilesTests.Po57Units[i], item.Unit.Code, context);
                Assert.AreEqual(ExcelLoaderCustomerFilesTests.Po57Qty[i], item.QtyTransp, context);
                Assert.AreEqual(ExcelLoaderCustomerFilesTests.Po57Sum[i], item.Cost, context);
                Assert.IsFalse(string.IsNullOrWhiteSpace(item.Name), context);
            }
        }

        /// <summary>
        /// A sheet as the client prepared it: a link referencing a file on
        /// SharePoint (a malformed <c>https:\</c> URI in the package), no
        /// <c>bookViews</c> in the workbook. The goods must still come through.
        /// </summary>
        private static XlsxFixture ClientLikeInvoice()
        {
            // Puts two package traits into one fixture: no bookViews element, and an external link
            // whose target is not an absolute URI.
            var book = new XlsxFixture { WithBookViews = false };
            book.ExternalLinkTargets.Add("file:///\\\\https:\\vendor.example\\Documents%20and%20Settings\\x\\BOQV02.xls");

            // The header goes in row 1 and Goods[i] in Excel row i + 2. Every value, weights and
            // codes included, is stored as a shared string.
            XlsxFixture.SheetSpec sheet = book.AddSheet("Лист1")
                .Set("A1", "№", XlsxFixture.CellKind.SharedString)
                .Set("B1", "Наименование", XlsxFixture.CellKind.SharedString)
                .Set("C1", "Код ТН ВЭД", XlsxFixture.CellKind.SharedString)
                .Set("D1", "Нетто, кг", XlsxFixture.CellKind.SharedString);

            for (int i = 0; i < Goods.Length; i++)
            {
                sheet.Set("A" + (i + 2), Goods[i][0], XlsxFixture.CellKind.SharedString)
                     .Set("B" + (i + 2), Goods[i][1], XlsxFixture.CellKind.SharedString)
                     .Set("C" + (i + 2), Goods[i][2], XlsxFixture.CellKind.SharedString)
                     .Set("D" + (i + 2), Goods[i][3], XlsxFixture.CellKind.SharedString);
            }

            return book;
        }

        /// <summary>
        /// Each row holds the position, name, TN VED code and net weight, which go into columns A
        /// to D. Weights use a comma as the decimal separator.
        /// </summary>
        private static readonly string[][] Goods =
        {
            new[] { "1", "Антенна секторная двухпортовая 2×380–470 МГц", "8517711900", "12,5" },
            new[] { "2", "Ремень приводной клиновой", "4010390000", "3" },
            new[] { "3", "Коаксиальный кабель 7/8'', 50 Ом", "8544200000", "0,75" },
        };

        [TestMethod]
        [TestCategory("Integration")]
        public void ClientLikeWorkbook_ImportsIntoSpecificationForDt()
        {
            // No sheet name is given, so the single sheet is loaded as the default even though the
            // workbook has no bookViews.
            ExDataTable table = ExcelLoaderHarness.Load(ClientLikeInvoice().ToBytes()).Table;

            using (table)
            {
                // The table holds one header row plus one row per Goods entry.
                Assert.AreEqual(Goods.Length + 1, table.Rows.Count, "заголовок + товары");

                ((ExDataColumn)table.Columns["A"]).ParameterInfo = new ParameterInfo { ParameterType = ParameterType.Position };
                ((ExDataColumn)table.Columns["B"]).ParameterInfo = new ParameterInfo { ParameterType = ParameterType.Name };
                ((ExDataColumn)table.Columns["C"]).ParameterInfo = new ParameterInfo { ParameterType = ParameterType.TnvedCode };
                ((ExDataColumn)table.Columns["D"]).ParameterInfo = new ParameterInfo { ParameterType = ParameterType.Netto };

                table.StartRowImport = 2;     // Excel row 1 holds the header
                table.Validate();

                using (var document = new ImportDocument(table))
                {
                    // summary renders every imported product on one line for the assertion
                    // messages, so a failed lookup shows what actually came through.
                    List<Product> items = document.CreateFormatDt(false).Items.Cast<Product>().ToList();
                    string summary = string.Join(" | ",
                        items.Select(p => p.SerialNum + ";" + p.Name + ";" + p.TnvedCode + ";" + p.Netto + ";tree=" + (p.TnvedTree != null)));

                    Assert.AreEqual(Goods.Length, items.Count, summary);

                    for (int i = 0; i < Goods.Length; i++)
                    {
                        // Products are matched by name, not by position, so item order does not
                        // matter. SingleOrDefault throws if two products share a name.
                        Product item = items.SingleOrDefault(p => p.Name == Goods[i][1]);
                        Assert.IsNotNull(item, "нет товара '" + Goods[i][1] + "' среди: " + summary);
                        Assert.AreEqual(Goods[i][0], item.SerialNum, summary);
                        Assert.AreEqual(Goods[i][1], item.Name);
                        Assert.AreEqual(Goods[i][2], item.TnvedCode);
                        // decimal.Parse uses the current culture, so 12,5 is read as 12.5 only
                        // where the comma is the decimal separator.
                        Assert.AreEqual((decimal?)decimal.Parse(Goods[i][3]), item.Netto);
                        Assert.IsNotNull(item.TnvedTree, "код " + Goods[i][2] + " должен найтись в справочнике ТН ВЭД");
                    }
                }
            }
        }
    }
}
