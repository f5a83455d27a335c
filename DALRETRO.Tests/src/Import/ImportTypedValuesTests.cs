/*
 * Replaces the session with in-memory Country, Currency and Unit catalogs, one entry each, under a
 * fresh current language. Validators and the import can then resolve codes and names without a
 * database. Cleanup restores the language and clears the session. The same rows are loaded from
 * xlsx and csv through ParameterFinder, Validate and CreateSpecification. Other tests build tables
 * directly for GoodsTS, an FS receipt and menu-tagged columns, and two swapped statics, the
 * UserFieldsHelper fields and UnitValidator.Allow1C, are restored in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ClosedXML.Excel;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Import;
using DALRETRO.Domain;
using DALRETRO.Domain.Catalog.Internal;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.Validators;
using DALRETRO.Tests.Grouping;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ParameterInfo = DALRETRO.Infrastructure.Import.ParameterInfo;

namespace DALRETRO.Tests.Import
{
    /// <summary>
    /// Импорт файла Excel и CSV в спецификацию: числа, даты, страна, валюта и единица получают свои типы,
    /// неверные ячейки попадают в ошибки. Таблица в товары ТС: да/нет, пользовательское поле и единица из справочника 1С.
    /// Цена, модель автомобиля и графа 40 из меню столбцов.
    /// </summary>
    [TestClass]
    public class ImportTypedValuesTests
    {
        /// <summary>
        /// The import date passed to the loaders. Catalog entries start five years before it, so
        /// they are in force on that date.
        /// </summary>
        private static readonly DateTime Date = new DateTime(2024, 5, 1);

        /// <summary>
        /// The first row is the header that ParameterFinder recognizes. The БОЛТ row is valid. The
        /// ГАЙКА row has four bad cells: a nine-digit code, a text quantity, a fractional package
        /// count and an impossible day. Its currency and country are given as a numeric code and a
        /// name instead of letters, and both must still resolve.
        /// </summary>
        private static readonly string[][] Rows =
        {
            new[] { "Наименование товара", "Код ТНВЭД", "Количество товара", "Единица измерения количества товара", "Количество мест", "Фактурная стоимость", "Валюта стоимости", "Страна происхождения товара", "Дата инвойса" },
            new[] { "БОЛТ", "7318150000", "10", "шт.", "2", "12,5", "USD", "CN", "01.02.2024" },
            new[] { "ГАЙКА", "731816000", "много", "шт", "1,5", "3", "840", "КИТАЙ", "32.01.2024" },
        };

        private Language previousLanguage;
        private Country china;
        private Currency usd;
        private Unit piece;

        [TestInitialize]
        public void Init()
        {
            EmptyUserFields.Initialize();
            // Kept so Cleanup can put back the language other tests expect.
            previousLanguage = SessionManager.CurrenLanguage;
            // A fresh language id. The catalog names below are registered under it, so КИТАЙ and
            // шт belong to this language.
            SessionManager.CurrenLanguage = new Language { ID = Guid.NewGuid() };
            var languageId = SessionManager.CurrenLanguage.ID;
            china = new Country { ID = Guid.NewGuid(), Code = "156", Alpha2 = "CN", Alpha3 = "CHN", StartDate = Date.AddYears(-5),
                CountryValues = new List<CountryValue> { new CountryValue { LanguageId = languageId, Name = "КИТАЙ" } } };
            // The owner is set after construction because it needs china.ID, which exists only
            // once the object is built.
            china.CountryValues.First().OwnerId = china.ID;
            usd = new Currency { ID = Guid.NewGuid(), Code = "840", Alpha3 = "USD", BeginDate = Date.AddYears(-5), CurrencyValues = new List<CurrencyValue>() };
            piece = new Unit { ID = Guid.NewGuid(), Code = "796", StartDate = Date.AddYears(-5) };
            piece.UnitValues = new List<UnitValue> { new UnitValue { OwnerId = piece.ID, LanguageId = languageId, Name = "шт", DisplayName = "шт" } };

            // The stub catalogs are put into StaticCatalogs and then into the session through
            // their public setters by reflection, and Context is pointed at that session.
            var session = new SessionManager(Guid.NewGuid());
            var catalogs = new StaticCatalogs(session);
            SetProperty(catalogs, "Country", new CountryCatalog(new Dictionary<Guid, Country> { { china.ID, china } }));
            SetProperty(catalogs, "Currency", new CurrencyCatalog(new Dictionary<Guid, Currency> { { usd.ID, usd } }));
            SetProperty(catalogs, "Unit", new UnitCatalog(new Dictionary<Guid, Unit> { { piece.ID, piece } }));
            SetProperty(session, "Catalogs", catalogs);
            Context.SessionManager = session;
        }

        [TestCleanup]
        public void Cleanup()
        {
            Context.SessionManager = null;
            SessionManager.CurrenLanguage = previousLanguage;
        }

        private static void SetProperty(object target, string name, object value)
        {
            target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public).SetValue(target, value);
        }

        [TestMethod]
        public void XlsxAndCsv_ImportIntoSpecificationWithTypedValues_BadCellsAreErrors()
        {
            var directory = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var xlsx = Path.Combine(directory, "инвойс.xlsx");
                using (var book = new XLWorkbook())
                {
                    var sheet = book.AddWorksheet("Лист1");
                    for (int r = 0; r < Rows.Length; r++)
                        for (int c = 0; c < Rows[r].Length; c++)
                            sheet.Cell(r + 1, c + 1).SetValue(Rows[r][c]);
                    // These overwrite the text in row 2 with a real number and a real date, so the
                    // xlsx carries typed cells while the csv keeps plain text; both must import
                    // alike.
                    sheet.Cell(2, 3).SetValue(10);
                    sheet.Cell(2, 6).SetValue(12.5);
                    sheet.Cell(2, 9).SetValue(new DateTime(2024, 2, 1));
                    book.SaveAs(xlsx);
                }
                var csv = Path.Combine(directory, "инвойс.csv");
                // Semicolon-separated UTF-8 without a byte order mark, built from the same rows.
                File.WriteAllText(csv, string.Join("\r\n", Rows.Select(r => string.Join(";", r))), new UTF8Encoding(false));

                var excelLoader = new ExcelLoader(xlsx, Date);
                AssertImported(excelLoader.LoadFromFile(excelLoader.GetDefaultSheetName()));
                AssertImported(new CSVLoader(csv, Date).LoadFromFile());
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// UserField1 is a double property. The helper's field list is set empty below, so the
        /// value reaches the product through this property.
        /// </summary>
        public class UserFields { public double? UserField1 { get; set; } }

        [TestMethod]
        public void GoodsTS_YesNoUserFieldAnd1CUnit_ReachProducts_BadYesNoIsError()
        {
            var unit1C = new Unit { ID = Guid.NewGuid(), Code = "839", StartDate = Date.AddYears(-5), UnitValues = new List<UnitValue>() };
            SetProperty(Context.SessionManager.Catalogs, "Unit1C", new Unit1CCatalog(new Dictionary<Guid, Unit> { { unit1C.ID, unit1C } }));
            // Same three-field swap as elsewhere, with the old values saved for the restore in
            // finally.
            var helperFields = new[] { "userFieldsType", "fields", "isInitialized" }.Select(n => typeof(UserFieldsHelper).GetField(n, BindingFlags.NonPublic | BindingFlags.Static)).ToList();
            var previous = helperFields.Select(f => f.GetValue(null)).ToList();
            helperFields[0].SetValue(null, typeof(UserFields));
            helperFields[1].SetValue(null, new FieldInfo[0]);
            helperFields[2].SetValue(null, true);
            // Allow1C is switched on only for this test and back off in finally.
            UnitValidator.Allow1C = true;
            try
            {
                // The columns as the window's GoodsTS menu tags them; a user field carries its name and type.
                var table = new ExDataTable(Date) { StartRowImport = 2 };
                table.AddColumn().ParameterInfo = ParameterInfo.Create(ParameterType.IsEquipment);
                table.AddColumn().ParameterInfo = new ParameterInfo { ParameterType = ParameterType.GoodsUserField, UserFieldName = "UserField1", AllowMerge = false, UserFieldType = UserColumnType.Double };
                table.AddColumn().ParameterInfo = ParameterInfo.Create(ParameterType.QtyTranspUnit);
                // There is a header row plus three data rows. The value может быть is neither yes
                // nor no.
                foreach (var values in new[] { new[] { "Оборудование", "Вес", "Единица" }, new[] { "да", "1,5", "839" }, new[] { "нет", "", "шт" }, new[] { "может быть", "2", "839" } })
                {
                    var row = table.AddRow();
                    for (int i = 0; i < values.Length; i++)
                        ((CellDataType)row[i]).StrValue = values[i];
                }
                table.Validate();
                // The only error is the yes/no cell of the last data row; its 2 and 839 are valid.
                CollectionAssert.AreEqual(new[] { table.Rows[3][0] }, table.ErrorCells.ToArray());

                var document = new GoodsTS { DocHeader = new DocHeader() };
                using (var import = new ImportDocument(table))
                    import.SendToGoodsTS(document, false);

                var products = document.Items.Cast<Product>().ToList();
                // The bad yes/no cell leaves IsEquipment null, but its row is still imported.
                CollectionAssert.AreEqual(new bool?[] { true, false, null }, products.Select(p => p.IsEquipment).ToArray());
                // Values come back as double, not decimal, and the empty cell reads as null.
                CollectionAssert.AreEqual(new object[] { 1.5, null, 2.0 }, products.Select(p => UserFieldsHelper.GetData(p.UserFieldsObject, "UserField1", false)).ToArray());
                // 839 resolves to the Unit1C entry, while шт resolves to the regular piece unit.
                CollectionAssert.AreEqual(new[] { unit1C, piece, unit1C }, products.Select(p => p.Unit).ToArray());
            }
            finally
            {
                UnitValidator.Allow1C = false;
                for (int i = 0; i < helperFields.Count; i++)
                    helperFields[i].SetValue(null, previous[i]);
            }
        }

        /// <summary>Columns marked from the import window's menu (invoice cost, net weight, quantity, currency) reach the product; the currency is read back by GetValue, and an FS row keeps it in Currency.</summary>
        [TestMethod]
        public void MenuMarkedColumns_ReachProducts_CurrencyReadByGetValue()
        {
            // No StartRowImport is set, and the single row must become the single product.
            var table = new ExDataTable(Date);
            foreach (var parameter in new[] { ParameterType.InvoiceCost, ParameterType.Netto, ParameterType.QtyTransp, ParameterType.InvoiceCostCurrency })
                table.AddColumn().ParameterInfo = ParameterInfo.Create(parameter);
            var row = table.AddRow();
            var values = new[] { "12,5", "3,2", "10", "USD" };
            for (int i = 0; i < values.Length; i++)
                ((CellDataType)row[i]).StrValue = values[i];

            var specification = new Specification { DocHeader = new DocHeader() };
            specification.DocHeader.Specifications.Add(specification);
            using (var import = new ImportDocument(table))
                import.SendToSpecification(specification, false);

            var product = specification.Items.Cast<Product>().Single();
            Assert.AreEqual(12.5m, product.InvoiceCost);
            Assert.AreEqual(3.2m, product.Netto);
            Assert.AreEqual(10m, product.QtyTransp);
            // GetValue gives the currency back as its letter code.
            Assert.AreEqual("USD", product.GetValue(ParameterType.InvoiceCostCurrency));

            // An FS receipt keeps the currency in Currency, which its grid and its save read.
            var receipt = new FSReceipt { DocHeader = new DocHeader(), ReceiptType = 1 };
            using (var import = new ImportDocument(table))
                import.SendToFSReceipt(receipt, false);
            // For the FS receipt the same column lands in Currency as the catalog object with
            // Alpha3 USD.
            Assert.AreEqual("USD", receipt.Items.Cast<Product>().Single().Currency.Alpha3);
        }

        /// <summary>The price, car-model, box-40 and container-quantity menu entries: each value reaches the product, a box-40 country not in the catalog is an error, the container quantity is left out.</summary>
        [TestMethod]
        public void PriceCarModelBox40AndContainerQuantity_ReachProducts_UnknownCountryIsError()
        {
            var table = new ExDataTable(Date);
            foreach (var parameter in new[] { ParameterType.Cost, ParameterType.ModelAutomobile, ParameterType.G40Country, ParameterType.G40Unit, ParameterType.ContainerQuantity })
                table.AddColumn().ParameterInfo = ParameterInfo.Create(parameter);
            foreach (var values in new[] { new[] { "7,25", "COROLLA", "КИТАЙ", "796", "3" }, new[] { "1", "", "АТЛАНТИДА", "шт", "1" } })
            {
                var row = table.AddRow();
                for (int i = 0; i < values.Length; i++)
                    ((CellDataType)row[i]).StrValue = values[i];
            }
            table.Validate();
            // Only АТЛАНТИДА is an error, because it is not in the country catalog; 796 and шт are
            // both valid units.
            CollectionAssert.AreEqual(new[] { table.Rows[1][2] }, table.ErrorCells.ToArray());

            Specification specification;
            using (var import = new ImportDocument(table))
                specification = import.CreateSpecification();

            var products = specification.Items.Cast<Product>().ToList();
            // The error row is still imported, so both costs arrive.
            CollectionAssert.AreEqual(new decimal?[] { 7.25m, 1m }, products.Select(p => p.Cost).ToArray());
            Assert.AreEqual("COROLLA", products[0].ModelAutomobile);
            // The unknown country leaves G40Country null on the second product.
            CollectionAssert.AreEqual(new[] { china, null }, products.Select(p => p.G40Country).ToArray());
            // 796 and шт resolve to the same piece object. The container quantity column is
            // expected to set nothing on the product.
            CollectionAssert.AreEqual(new[] { piece, piece }, products.Select(p => p.G40Unit).ToArray());
        }

        /// <summary>As the import window does: columns from the header row, check from the row below it, then the specification.</summary>
        private void AssertImported(ExDataTable table)
        {
            var finder = new ParameterFinder(table);
            finder.TryRecognizeColumnParameter();
            // The header is the first row, index 0.
            Assert.AreEqual(0, finder.HeaderRowIndex);
            // 0 + 2 makes the row right under the header the first imported row.
            table.StartRowImport = finder.HeaderRowIndex + 2;
            table.Validate();

            // Cell names are the column letter plus the one-based row number. ГАЙКА at index 2
            // gives B3 (code), C3 (quantity), E3 (package count) and I3 (date). The message lists
            // the actual errors when the assertion fails.
            CollectionAssert.AreEquivalent(new[] { "B3", "C3", "E3", "I3" },
                table.ErrorCells.Select(c => c.Column.ColumnName + (table.Rows.IndexOf(c.Row) + 1)).ToArray(),
                string.Join("; ", table.ErrorCells.Select(c => c.StrValue + ": " + c.ErrorContent)));

            Specification specification;
            using (var import = new ImportDocument(table))
                specification = import.CreateSpecification();

            var products = specification.Items.Cast<Product>().ToList();
            Assert.AreEqual(2, products.Count);
            Assert.AreEqual("7318150000", products[0].TnvedCode);
            Assert.AreEqual(10m, products[0].QtyTransp);
            Assert.AreEqual(2, products[0].PackCount);
            Assert.AreEqual(12.5m, products[0].InvoiceCost);
            Assert.AreEqual(new DateTime(2024, 2, 1), products[0].InvoiceDate);
            Assert.AreSame(china, products[0].Country);
            Assert.AreSame(usd, products[0].InvCurrency);
            // "шт." with a trailing dot still resolves to the piece unit named шт.
            Assert.AreSame(piece, products[0].Unit);

            // Each bad cell imports as an empty value, while the rest of the row is kept.
            Assert.AreEqual(string.Empty, products[1].TnvedCode ?? string.Empty);
            Assert.IsNull(products[1].QtyTransp);
            Assert.IsNull(products[1].PackCount);
            Assert.IsNull(products[1].InvoiceDate);
            Assert.AreEqual(3m, products[1].InvoiceCost);
            // КИТАЙ by name and 840 by code resolve to the same objects as CN and USD in the first
            // row.
            Assert.AreSame(china, products[1].Country);
            Assert.AreSame(usd, products[1].InvCurrency);
            Assert.AreSame(piece, products[1].Unit);
        }
    }
}
