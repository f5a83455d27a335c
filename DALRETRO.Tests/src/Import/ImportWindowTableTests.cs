/*
 * Tests for the import window table, which is an ExDataTable of ExDataColumn columns whose rows
 * hold CellDataType cells. They cover ParameterFinder header recognition, columns grouped into one
 * parameter, range re-validation after StartRowImport changes, key checks, and ClipboardTable
 * reading an Excel XML Spreadsheet. AddRow fills cells by position, and ImportInto pushes a table
 * into a new Specification through ImportDocument. ClassInitialize first sets the UserFieldsHelper
 * statics by reflection, so code that reads user fields finds an empty set.
 */
using System;
using System.Linq;
using BindingFlags = System.Reflection.BindingFlags;
using DALRETRO.AppServices.Import;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using static DALRETRO.Infrastructure.Common;

namespace DALRETRO.Tests.Import
{
    /// <summary>
    /// Окно импорта: распознавание шапки, группы столбцов одного параметра, перепроверка строк при
    /// смене первой строки импорта, таблица из буфера обмена (формат Excel "XML Spreadsheet").
    /// </summary>
    [TestClass]
    public class ImportWindowTableTests
    {
        /// <summary>
        /// Has no public instance fields, so the fields array written at initialization is empty.
        /// </summary>
        public class EmptyUserFields { }

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Keeps any user-field setup already made by another test class, so the reflection
            // writes happen at most once per run.
            if (UserFieldsHelper.IsInitialized) { return; }
            // The private field names must match UserFieldsHelper exactly; otherwise GetField
            // returns null and SetValue throws a NullReferenceException.
            typeof(UserFieldsHelper).GetField("userFieldsType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields));
            typeof(UserFieldsHelper).GetField("fields", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields).GetFields(BindingFlags.Public | BindingFlags.Instance));
            // The flag is raised only after the type and the field list are in place, so the early
            // return never skips a half-finished setup.
            typeof(UserFieldsHelper).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        [TestMethod]
        public void ParameterFinder_TakesRowNamingMostParameters_AndMapsItsColumns()
        {
            var table = new ExDataTable(DateTime.Today);
            for (int i = 0; i < 3; i++) table.AddColumn();
            AddRow(table, "Инвойс № 5", "", "");
            // Row 1 names more known parameters than row 0, despite extra spaces, a trailing colon
            // and upper case, so it must become the header; "Прочее" matches nothing.
            AddRow(table, " наименование  товара:", "Прочее", "КОД ТНВЭД");
            AddRow(table, "БОЛТ", "1", "7318150000");

            var finder = new ParameterFinder(table);
            finder.TryRecognizeColumnParameter();

            Assert.AreEqual(1, finder.HeaderRowIndex);
            var columns = table.Columns.Cast<ExDataColumn>().ToList();
            Assert.AreEqual(ParameterType.Name, columns[0].ParameterInfo.ParameterType);
            // An unrecognised header leaves the column's ParameterInfo null rather than mapping it
            // to some default.
            Assert.IsNull(columns[1].ParameterInfo);
            Assert.AreEqual(ParameterType.TnvedCode, columns[2].ParameterInfo.ParameterType);
        }

        [TestMethod]
        public void GroupedColumns_GiveOneJoinedValue_UntilGroupRemoved()
        {
            var table = new ExDataTable(DateTime.Today);
            var first = table.AddColumn();
            var second = table.AddColumn();
            // Both columns map to Name; without a group the test expects the later column to win
            // when it has text, and the first one otherwise.
            first.ParameterInfo = ParameterInfo.Create(ParameterType.Name);
            second.ParameterInfo = ParameterInfo.Create(ParameterType.Name);
            AddRow(table, "БОЛТ", "М8");
            AddRow(table, "ГАЙКА", " ");

            // The group is listed second-then-first, yet the joined value reads "БОЛТ М8", and the
            // blank " " adds nothing to "ГАЙКА".
            table.CreateGroup(new[] { second, first }.ToList());
            var document = ImportInto(table);
            CollectionAssert.AreEqual(new[] { "БОЛТ М8", "ГАЙКА" }, document.Items.Select(p => p.Name).ToArray());

            table.RemoveGroup(ParameterType.Name);
            document = ImportInto(table);
            CollectionAssert.AreEqual(new[] { "М8", "ГАЙКА" }, document.Items.Select(p => p.Name).ToArray());
        }

        [TestMethod]
        public void ValidateRange_RowsAboveNewStartRowLeaveErrors_RowsBelowAreChecked()
        {
            var table = new ExDataTable(DateTime.Today);
            table.AddColumn().ParameterInfo = ParameterInfo.Create(ParameterType.ContainerNumber);
            // A 40-character value is expected to fail ContainerNumber validation, while
            // "MSCU1234567" passes.
            var tooLong = new string('A', 40);
            AddRow(table, tooLong);
            AddRow(table, tooLong);
            AddRow(table, "MSCU1234567");
            table.Validate();
            Assert.AreEqual(2, table.ErrorCells.Count);

            // Moving the first import row down to the third row (one-based) drops the errors of
            // the two rows above it, and the valid third row adds none.
            table.StartRowImport = 3;
            table.ValidateRange(2, 0);
            Assert.AreEqual(0, table.ErrorCells.Count);

            // Moving the first import row back up to row 2 re-checks row index 1, so exactly its
            // error returns and row index 0 stays unchecked.
            table.StartRowImport = 2;
            table.ValidateRange(1, 2);
            Assert.AreEqual(1, table.ErrorCells.Count);
            // AreSame checks that the error list holds the row's own cell object at column 0.
            Assert.AreSame(table.Rows[1][0], table.ErrorCells[0]);
        }

        [TestMethod]
        public void IsKeyValid_NeedsValueInEveryKeyColumn()
        {
            var table = new ExDataTable(DateTime.Today);
            var key = table.AddColumn();
            table.AddColumn();
            key.ParameterInfo = ParameterInfo.Create(ParameterType.Article);
            AddRow(table, "", "x");
            // With no key columns, even an empty Article cell passes.
            Assert.IsTrue(table.IsKeyValid(table.Rows[0]), "без ключевых столбцов строка годится");

            key.IsKey = true;
            // Once the column is a key, its empty value makes the row invalid until text is
            // written into that cell.
            Assert.IsFalse(table.IsKeyValid(table.Rows[0]));
            ((CellDataType)table.Rows[0][key]).StrValue = "A-1";
            Assert.IsTrue(table.IsKeyValid(table.Rows[0]));
        }

        [TestMethod]
        public void ClipboardSpreadsheet_SkippedAndMergedPositionsStayEmpty_SingleCellIsNoTable()
        {
            // MergeAcross="1" makes the first cell span two columns, and ss:Index="3" (one-based)
            // jumps over column 2. Both gaps must come back as empty strings.
            const string xml =
                "<?xml version=\"1.0\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" " +
                "xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"Лист1\"><Table>" +
                "<Row><Cell ss:MergeAcross=\"1\"><Data ss:Type=\"String\">Товар</Data></Cell><Cell><Data ss:Type=\"String\">Код</Data></Cell></Row>" +
                "<Row><Cell><Data ss:Type=\"String\">БОЛТ</Data></Cell><Cell ss:Index=\"3\"><Data ss:Type=\"Number\">7318150000</Data></Cell></Row>" +
                "</Table></Worksheet></Workbook>";

            // The list offers the "XML Spreadsheet" format, so the table is read from the XML and
            // the text argument is ignored.
            var rows = ClipboardTable.Read(new[] { "XML Spreadsheet", "UnicodeText" }, "не используется", null, xml);

            Assert.AreEqual(2, rows.Count);
            CollectionAssert.AreEqual(new[] { "Товар", "", "Код" }, rows[0]);
            CollectionAssert.AreEqual(new[] { "БОЛТ", "", "7318150000" }, rows[1]);
            // With only plain text that holds a single value, Read returns null, so the caller
            // pastes it as a value, not as a table.
            Assert.IsNull(ClipboardTable.Read(new[] { "UnicodeText" }, "7318150000\r\n", null, null), "одно значение вставляется как значение");
        }

        private static Specification ImportInto(ExDataTable table)
        {
            var document = new Specification { DocHeader = new DocHeader() };
            // Registers the specification in its own header's list, so header and document point
            // at each other before the import runs.
            document.DocHeader.Specifications.Add(document);
            // The using block disposes ImportDocument right after the data is sent.
            using (var import = new ImportDocument(table))
            {
                import.SendToSpecification(document, false);
            }
            return document;
        }

        private static void AddRow(ExDataTable table, params string[] values)
        {
            var row = table.AddRow();
            // Writes only as many cells as values were given; later cells in the row keep whatever
            // they held.
            for (int i = 0; i < values.Length; i++)
                ((CellDataType)row[i]).StrValue = values[i];
        }
    }
}
