/*
 * Writes a Windows-1251 CSV file with semicolon separators to a temporary path and loads it with
 * CSVLoader. The test checks a quoted field with a separator, doubled quotes, comma-decimal text
 * and a record shorter than the header. The file is deleted in finally.
 */
using System;
using System.IO;
using System.Text;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import
{
    [TestClass]
    public class CsvLoaderTests
    {
        /// <summary>
        /// A Windows-1251 file with ";" separators: a quoted field keeps its separator and doubled
        /// quotes, a short record gets empty cells, columns are named by letters.
        /// </summary>
        [TestMethod]
        public void Cp1251SemicolonFile_LoadsQuotedFieldsIntoLetterColumns()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // The header is row 0, so the Болт record is Rows[1]. Its first field hides a
            // separator inside quotes, its third field has doubled quotes, and the last record has
            // only two fields.
            File.WriteAllBytes(path, Encoding.GetEncoding(1251).GetBytes(
                "Наименование;Кол-во;Примечание\r\n\"Болт; М8\";12,5;\"с \"\"кавычками\"\"\"\r\nГайка;3\r\n"));
            try
            {
                var loader = new CSVLoader(path, DateTime.Today);
                var table = loader.LoadFromFile();
                loader.Close();

                Assert.AreEqual(3, table.Rows.Count);
                Assert.AreEqual("Болт; М8", ((CellDataType)table.Rows[1]["A"]).StrValue);
                // The comma-decimal value is checked as the text 12,5; no conversion to a number
                // is asserted.
                Assert.AreEqual("12,5", ((CellDataType)table.Rows[1]["B"]).StrValue);
                Assert.AreEqual("с \"кавычками\"", ((CellDataType)table.Rows[1]["C"]).StrValue);
                // The missing third field of the Гайка record reads as an empty string.
                Assert.AreEqual(string.Empty, ((CellDataType)table.Rows[2]["C"]).StrValue);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
