/*
 * Reads the default sheet of a deployed Excel invoice into a table with ExcelLoader, then lets
 * DataConverterFinder pick a converter from that table's contents. Both tests follow this path,
 * and the second also runs the chosen converter and checks the first cell of the leading output
 * rows. The table is used after Close, so it is fully read while the loader is open.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows;

using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.DataConverter;
using DALRETRO.Tests.OpenXML;
using DALRETRO.Import.DataConverter;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AwesomeAssertions;

namespace DALRETRO.Tests.ImportConverters
{
    [TestClass]
    public class CymeviaTest
    {
        #region ТЕСТЫ

        /// <summary>
        /// DeploymentItem copies the workbook into the test run folder, and the loader builds its
        /// path from that folder.
        /// </summary>
        [TestMethod]
        [DeploymentItem(@"TestData\Invoices\сандвик.xls")]
        public void IDataConverterFinder_FindConverterTest()
        {
            var import = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "сандвик.xls"), DateTime.Today);
            var sheetNames = import.GetAllSheetNames();

            var sheetName = import.GetDefaultSheetName();
            
            var table  = import.LoadFromFile(sheetName);
            import.Close();

            IDataConverterFinder finder = new DataConverterFinder(null);

            // The converter is chosen from the loaded table alone. The check compares the type's
            // simple name as a string, so renaming that class makes the test fail.
            var converter = finder.FindMachConverter(table);
            Assert.IsNotNull(converter);
            Assert.AreEqual("SanvicFileConverter", converter.GetType().Name);


        }
        [TestMethod]
        [DeploymentItem(@"TestData\Invoices\сандвик.xls")]
        public void IDataConverterFinder_ConvertTest()
        {
            var import = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "сандвик.xls"), DateTime.Today);
            var sheetNames = import.GetAllSheetNames();

            var sheetName = import.GetDefaultSheetName();

            var table = import.LoadFromFile(sheetName);
            import.Close();

            IDataConverterFinder finder = new DataConverterFinder(null);

            var converter = finder.FindMachConverter(table);
            Assert.IsNotNull(converter);
            Assert.AreEqual("SanvicFileConverter", converter.GetType().Name);

            var newData = converter.Convert(table);
            var checkValues = new[] {"ФРАНЦИЯ",
                "ФИНЛЯНДИЯ",
                "ФРАНЦИЯ",
                "ФИНЛЯНДИЯ",
                "ФИНЛЯНДИЯ",
                "ФИНЛЯНДИЯ",
                "ГЕРМАНИЯ"};

            // Only as many rows as there are expected values are checked. The list repeats
            // countries, so row order matters, and any further output rows go unchecked.
            for (int index = 0; index < checkValues.Length; index++)
            {
                // The cast throws InvalidCastException if the first column holds anything other
                // than a CellDataType.
                var cell = (CellDataType)newData.Rows[index][0];
                var value = cell.StrValue;
                Assert.AreEqual(checkValues[index], value);
            }
        }

        #endregion
    }
}
