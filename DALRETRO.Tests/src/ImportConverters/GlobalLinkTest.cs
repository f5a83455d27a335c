/*
 * Tests format records saved through the BaseDbTest Context and a converter chosen by schema tag.
 * One test creates a record, sets its import tag, saves it, reloads it by ID and compares the
 * tags. The other reads customs.xlsx, resolves a converter from a tag and runs it on the table.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using DALRETRO.Domain.Models.Settings;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Import.Converters;
using DALRETRO.Tests.OpenXML;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.ImportConverters
{
    /// <summary>
    /// Derives from BaseDbTest, whose Context reaches the database, unlike CymeviaTest, which
    /// needs none.
    /// </summary>
    [TestClass]
    public class GlobalLinkTest : BaseDbTest
    {
        #region ТЕСТЫ

        [TestMethod]
        public void FormatDTSaveShchema()
        {
            var fdt = Context.CreateFormatDt("Новый");
            fdt.ImportSchemaTag = "sometag";

            Context.SaveFormatDt(fdt);

            // The tag is compared against a freshly loaded record rather than fdt, which shows it
            // went through storage.
            var fdt2 = Context.LoadFormatDt(fdt.ID);
            Assert.AreEqual(fdt.ImportSchemaTag, fdt2.ImportSchemaTag);
        }

        [TestMethod]
        [DeploymentItem(@"TestData\Invoices\customs.xlsx")]
        public void GlobalLink_AppySchema()
        {
            var import = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "customs.xlsx"), DateTime.Today);
            var sheetNames = import.GetAllSheetNames();
            var sheetName = import.GetDefaultSheetName();
            
            var table  = import.LoadFromFile(sheetName);
            
            import.Close();

            // Only the Tag reaches the resolver, and the Name set on SchemaName plays no part.
            var converter = ConverterResolver.GetConverter(new SchemaName() { Name = "TestSchema", Tag = "dorlaza" }.Tag);
            Assert.IsNotNull(converter);
            Assert.AreEqual(converter.GetType(), typeof(DorlazaConverter));

            // The result is discarded, so the test passes as long as Convert does not throw.
            converter.Convert(table);
            
        }

        #endregion
    }
}
