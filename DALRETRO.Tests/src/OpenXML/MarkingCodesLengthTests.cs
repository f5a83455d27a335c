/*
 * Tests for the MarkingCodes parameter: the whole value has no length limit, each separated code
 * may hold at most 100 characters, and error messages list the 1-based positions of every code
 * over that limit. CreateCell builds a single-cell table and calls Validate explicitly. BuildCodes
 * produces deterministic input of a known length. The last test loads the deployed LDO-06.xls,
 * assigns the type to column 13 by hand, and validates every row.
 */
using System;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.OpenXML
{
    /// <summary>
    /// Общая длина значения колонки «Коды маркировки» не ограничивается: поле БД — nvarchar(max).
    /// Проверка длины отдельных кодов (не длиннее 100 символов) сохраняется.
    /// </summary>
    [TestClass]
    public class MarkingCodesLengthTests
    {
        /// <summary>Индекс колонки «Коды маркировки» в LDO-06.xls.</summary>
        private const int MarkingCodesColumnIndex = 13;

        /// <summary>
        /// The type is set on the column before the row exists, and Validate is called after
        /// StrValue is written, so the returned cell already carries its ErrortType, ErrorContent
        /// and ValidValue.
        /// </summary>
        private static CellDataType CreateCell(ParameterType parameterType, string value)
        {
            var table = new ExDataTable(DateTime.Today);
            var column = table.AddColumn();
            column.ParameterInfo = ParameterInfo.Create(parameterType);
            var row = table.AddRow();
            var cell = (CellDataType)row[column];
            cell.StrValue = value;
            cell.Validate();
            return cell;
        }

        private static string BuildCodes(int count)
        {
            // Every generated number has 13 digits and is joined with ", ", so the length is 15 ×
            // count − 2. For 310 codes that gives 4648 characters; for 3 codes it gives 43.
            return string.Join(", ", Enumerable.Range(0, count).Select(i => (4871495600000L + i).ToString()));
        }

        [TestMethod]
        public void ParameterInfo_MarkingCodes_LengthIsNotLimited()
        {
            var info = ParameterInfo.Create(ParameterType.MarkingCodes);
            // A zero MaxLength and Length here mean no limit on the total value. AllowMerge is
            // expected to stay false for this type.
            Assert.AreEqual(0, info.MaxLength, "Общая длина кодов маркировки не должна ограничиваться: в БД nvarchar(max).");
            Assert.AreEqual(0, info.Length);
            Assert.IsFalse(info.AllowMerge);
        }

        [TestMethod]
        public void MarkingCodeValidator_ValueLongerThan2500_IsValidAndNotCut()
        {
            var markingCodes = BuildCodes(310);
            // Guards the premise: 310 codes give 4648 characters, well above 2500.
            Assert.IsTrue(markingCodes.Length > 2500, "Тестовое значение должно превышать старое ограничение в 2500 символов.");

            var cell = CreateCell(ParameterType.MarkingCodes, markingCodes);

            Assert.AreEqual(ErrortType.None, cell.ErrortType, cell.ErrorContent);
            Assert.AreEqual(string.Empty, cell.ErrorContent);
            // The value already uses the ", " separator the validator produces, so ValidValue must
            // equal the input character for character.
            Assert.AreEqual(markingCodes, cell.ValidValue, "Значение не должно обрезаться.");
        }

        [TestMethod]
        public void MarkingCodeValidator_ValueShorterThan2500_IsValid()
        {
            var markingCodes = BuildCodes(3);

            var cell = CreateCell(ParameterType.MarkingCodes, markingCodes);

            Assert.AreEqual(ErrortType.None, cell.ErrortType, cell.ErrorContent);
            Assert.AreEqual(markingCodes, cell.ValidValue);
        }

        [TestMethod]
        public void MarkingCodeValidator_EmptyValue_IsValidAndNull()
        {
            // Input made only of whitespace is not an error; it yields a null ValidValue.
            var cell = CreateCell(ParameterType.MarkingCodes, "   ");

            Assert.AreEqual(ErrortType.None, cell.ErrortType, cell.ErrorContent);
            Assert.IsNull(cell.ValidValue);
        }

        [TestMethod]
        public void MarkingCodeValidator_SeparatorsAreNormalized()
        {
            // The comma-plus-space, CRLF and single-space separators all come out as ", " in
            // ValidValue.
            var cell = CreateCell(ParameterType.MarkingCodes, "4871495611066, 4871495609421\r\n4871495608233 4871495606307");

            Assert.AreEqual(ErrortType.None, cell.ErrortType, cell.ErrorContent);
            Assert.AreEqual("4871495611066, 4871495609421, 4871495608233, 4871495606307", cell.ValidValue);
        }

        [TestMethod]
        public void MarkingCodeValidator_SingleCodeOf100_IsValid()
        {
            // Exactly 100 characters is the largest length accepted; the next test uses 101, which
            // is rejected.
            var code = new string('1', 100);

            var cell = CreateCell(ParameterType.MarkingCodes, "4871495611066, " + code);

            Assert.AreEqual(ErrortType.None, cell.ErrortType, cell.ErrorContent);
            Assert.AreEqual("4871495611066, " + code, cell.ValidValue);
        }

        [TestMethod]
        public void MarkingCodeValidator_SingleCodeLongerThan100_IsError()
        {
            var code = new string('1', 101);

            var cell = CreateCell(ParameterType.MarkingCodes, "4871495611066, " + code);

            Assert.AreEqual(ErrortType.Error, cell.ErrortType);
            // Positions are counted from 1, so the second code in the list is reported as 2. On
            // error, ValidValue stays null.
            Assert.AreEqual("Коды не должны превышать 100 символов. (порядковый номер некорректного кода: 2).", cell.ErrorContent);
            Assert.IsNull(cell.ValidValue);
        }

        [TestMethod]
        public void MarkingCodeValidator_InvalidCodeNotLast_MessageTextIsKept()
        {
            var code = new string('1', 101);

            // A valid code after the long one changes neither the message nor the reported
            // position.
            var cell = CreateCell(ParameterType.MarkingCodes, "4871495611066, " + code + ", 4871495609421");

            Assert.AreEqual(ErrortType.Error, cell.ErrortType);
            Assert.AreEqual("Коды не должны превышать 100 символов. (порядковый номер некорректного кода: 2).", cell.ErrorContent);
            Assert.IsNull(cell.ValidValue);
        }

        [TestMethod]
        public void MarkingCodeValidator_SeveralInvalidCodes_AllIndexesListed()
        {
            var code = new string('1', 101);

            var cell = CreateCell(ParameterType.MarkingCodes, code + ", 4871495611066, " + code + ", 4871495609421");

            Assert.AreEqual(ErrortType.Error, cell.ErrortType);
            // The positions of all over-long codes are joined with ", " in one message. Valid
            // codes still count toward the numbering, which is why the result is 1 and 3.
            Assert.AreEqual("Коды не должны превышать 100 символов. (порядковый номер некорректного кода: 1, 3).", cell.ErrorContent);
            Assert.IsNull(cell.ValidValue);
        }

        /// <summary>
        /// LDO-06.xls: колонке «Коды маркировки» тип назначается вручную; значения длиннее 2500 символов
        /// проходят валидацию без ошибок и не обрезаются.
        /// </summary>
        [TestMethod]
        [DeploymentItem("TestData\\Invoices\\LDO-06.xls")]
        public void ImportExcel_LDO06_MarkingCodesColumn_HasNoErrors()
        {
            // The DeploymentItem attribute copies LDO-06.xls into this directory before the test
            // runs.
            var directory = ImportHelper.GetCurrentPath();
            var excelLoader = new ExcelLoader(System.IO.Path.Combine(directory, "LDO-06.xls"), DateTime.Today);
            var table = excelLoader.LoadFromFile(excelLoader.GetDefaultSheetName());
            excelLoader.Close();
            var column = (ExDataColumn)table.Columns[MarkingCodesColumnIndex];
            // Loading does not give this column the MarkingCodes type, so it is assigned here
            // before validation.
            column.ParameterInfo = ParameterInfo.Create(ParameterType.MarkingCodes);

            var cells = table.Rows.Cast<System.Data.DataRow>().Select(r => (CellDataType)r[column]).ToList();
            // Cells with a null StrValue count as length 0 when finding the longest value.
            var maxLength = cells.Max(c => c.StrValue == null ? 0 : c.StrValue.Length);
            // Confirms that the fixture really contains a value over 2500 characters; otherwise
            // the test would prove nothing.
            Assert.IsTrue(maxLength > 2500, string.Format("В файле должна быть ячейка длиннее 2500 символов, фактически максимум {0}.", maxLength));

            table.Validate();
            var error = cells.FirstOrDefault(c => c.ErrortType != ErrortType.None);
            // The failure message shows the first erroneous row as a 1-based row number together
            // with its ErrorContent.
            Assert.IsNull(error, error == null ? string.Empty
                : string.Format("Строка {0}: {1}", table.Rows.IndexOf(error.Row) + 1, error.ErrorContent));

            var longest = cells.First(c => c.StrValue != null && c.StrValue.Length == maxLength);
            Assert.AreEqual(longest.StrValue, longest.ValidValue, "Длинное значение не должно обрезаться.");
        }
    }
}
