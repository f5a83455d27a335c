/*
 * Checks that a column manually given the QtyTranspUnit parameter type resolves cell text against
 * the real unit catalog that BaseDbTest exposes through Session.Catalogs. Validate builds a
 * one-column, one-row ExDataTable, assigns the type and writes StrValue, and the assertions then
 * read ErrortType, ValidValue and ErrorContent. The last test instead loads an external workbook,
 * picks the product rows, assigns column D and validates the whole table at once.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import
{
    /// <summary>
    /// Проверка назначенной вручную колонки с маркером «Единица измерения» на реальном каталоге единиц.
    /// </summary>
    [TestClass]
    public class UnitValidatorIntegrationTests : BaseDbTest
    {
        /// <summary>
        /// A fixed date is passed to every table and loader here, so results do not depend on the
        /// day the tests run.
        /// </summary>
        private static readonly DateTime Date = new DateTime(2026, 10, 19);

        /// <summary>
        /// Assigns the parameter type to the column before the row is added and before the value is
        /// written. No explicit Validate call is made, so the returned cell is read straight after
        /// StrValue is assigned.
        /// </summary>
        private static CellDataType Validate(string value)
        {
            var table = new ExDataTable(Date);
            var column = table.AddColumn();
            column.ParameterInfo = ParameterInfo.Create(ParameterType.QtyTranspUnit);
            var cell = (CellDataType)table.AddRow()[column];
            cell.StrValue = value;
            return cell;
        }

        [TestMethod, TestCategory("Integration")]
        public void AssignedUnitColumn_DottedNamesResolveThroughCellValidation()
        {
            // Each pair holds the cell text and the catalog code it must resolve to. The
            // upper-case "ШТ. " variant shows that letter case and a trailing space are accepted.
            foreach (var pair in new[] { new[] { "шт.", "796" }, new[] { "ШТ. ", "796" }, new[] { "кг.", "166" } })
            {
                var cell = Validate(pair[0]);
                Assert.AreEqual(ErrortType.None, cell.ErrortType, pair[0] + ": " + cell.ErrorContent);
                Assert.AreEqual(Session.Catalogs.Unit.GetByCode(pair[1]).ID, cell.ValidValue, pair[0]);
                // Resolution writes only ValidValue; StrValue keeps exactly what was typed,
                // including the dot and any trailing space.
                Assert.AreEqual(pair[0], cell.StrValue, "исходная ячейка не переписывается");
            }
        }

        [TestMethod, TestCategory("Integration")]
        public void AssignedUnitColumn_CodesKeepExistingLeadingZeroRules()
        {
            var cell = Validate("006");
            Assert.AreEqual(ErrortType.None, cell.ErrortType);
            Assert.AreEqual(Session.Catalogs.Unit.GetByCode("006").ID, cell.ValidValue);

            // None of these may resolve. "6" shows that missing leading zeros are not filled in.
            // "006." and "796." show that a trailing dot is not stripped from codes. "шт;" shows
            // that a semicolon is not handled like the dot.
            foreach (var value in new[] { "6", "006.", "796.", "шт;" })
            {
                var bad = Validate(value);
                Assert.AreEqual(ErrortType.Error, bad.ErrortType, value);
                Assert.IsNull(bad.ValidValue, value);
            }
        }

        /// <summary>Клиентский XLSM, в котором единицы измерения записаны с точкой.</summary>
        [TestMethod, TestCategory("Integration")]
        public void CustomerXlsm_DottedUnitsResolveAfterAssigningColumn()
        {
            // If the fixture directory variable is unset or the workbook is absent, the test ends
            // as inconclusive rather than failing.
            var dir = Environment.GetEnvironmentVariable("DALRETRO_10022_FIXTURES_DIRECTORY");
            if (string.IsNullOrEmpty(dir)) Assert.Inconclusive("DALRETRO_10022_FIXTURES_DIRECTORY не задан");
            var file = Path.Combine(dir, "тест для Сектора.xlsm");
            if (!File.Exists(file)) Assert.Inconclusive("нет клиентского XLSM");

            // Загрузка по умолчанию не отметит колонку единиц, поэтому назначение выполняется вручную —
            // так, как это делает пользователь.
            ExDataTable table;
            var loader = new ExcelLoader(file, Date);
            // Close sits in finally, so the workbook is released even when loading throws.
            try
            {
                table = loader.LoadFromFile(loader.GetDefaultSheetName());
            }
            finally
            {
                loader.Close();
            }

            // Секция товаров — ровно те строки, в которых есть 10-значный код ТН ВЭД в колонке I.
            var rows = table.Rows.Cast<DataRow>()
                .Where(r => System.Text.RegularExpressions.Regex.IsMatch(
                    ((CellDataType)r["I"]).StrValue ?? "", "^[0-9]{10}$"))
                .ToList();
            // The fixture is expected to contain exactly 77 rows with a ten-digit code in column
            // I.
            Assert.AreEqual(77, rows.Count);

            // IndexOf is zero-based, hence the +1. For example, a first product row at index 11
            // sets StartRowImport to 12.
            table.StartRowImport = table.Rows.IndexOf(rows[0]) + 1;
            ((ExDataColumn)table.Columns["D"]).ParameterInfo = ParameterInfo.Create(ParameterType.QtyTranspUnit);
            // Validate runs only after column D has been given the unit type, so its cells are
            // checked as units.
            table.Validate();

            var pieces = 0;
            var kilograms = 0;
            foreach (var row in rows)
            {
                var cell = (CellDataType)row["D"];
                // Only "шт." and "кг." cells are asserted; any other value is skipped. The counts
                // below therefore cover 76 of the 77 rows: 75 mapped to "796" and 1 to "166".
                var expected = cell.StrValue == "шт." ? "796" : cell.StrValue == "кг." ? "166" : null;
                if (expected == null) continue;
                Assert.AreEqual(ErrortType.None, cell.ErrortType, cell.StrValue + ": " + cell.ErrorContent);
                Assert.AreEqual(Session.Catalogs.Unit.GetByCode(expected).ID, cell.ValidValue);
                if (expected == "796") pieces++;
                else kilograms++;
            }
            Assert.AreEqual(75, pieces);
            Assert.AreEqual(1, kilograms);
        }
    }
}
