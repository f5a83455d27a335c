/*
 * Exercises the Excel import path against workbooks deployed with each test. An ExcelLoader opens
 * a file, picks the default sheet and loads it into a DataTable whose cells are CellDataType
 * values compared through StrValue. Later tests trim leading and trailing rows from the invoice
 * table and tag columns C, D and E with parameter types through ExDataColumn.ParameterInfo. The
 * tagged table then goes to ImportDocument or ImportSchema. In the schema test the save must come
 * before the list and apply calls, and each save is followed by a delete.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using AwesomeAssertions;
using DALRETRO.AppServices.Import;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.OpenXML
{
  [TestClass]
  public class ImportExcelTest : BaseDbTest
  {
    [TestMethod]
    [DeploymentItem(@"TestData\Invoices\Test333.xlsx")]
    public void ImportExcel_LoaderExcell_Test()
    {
      // DeploymentItem copies the workbook into the test's run directory, and the path is rebuilt
      // from ImportHelper.GetCurrentPath plus the same file name.
      var loader = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "Test333.xlsx"), DateTime.Today);
      // The returned sheet names are not kept; the specification and schema tests call
      // GetDefaultSheetName without this call.
      loader.GetAllSheetNames();
      var sheetName = loader.GetDefaultSheetName();
      var table = loader.LoadFromFile(sheetName);
      var dt = (DataTable)table;

      // The sample workbook must yield six columns named A to F and two rows: row 0 with text and
      // numbers, row 1 with dates.
      Assert.AreEqual(dt.Columns.Count, 6);
      Assert.AreEqual(dt.Rows.Count, 2);

      Assert.AreEqual("下午好，女士們，先生們！", ((CellDataType)dt.Rows[0]["A"]).StrValue);
      // Numeric cells are compared as text. The expected strings use a comma as decimal separator,
      // and column D uses non-breaking spaces between digit groups while column E has the same
      // digits ungrouped, so StrValue follows each cell's formatting rather than a raw number.
      Assert.AreEqual("125,300", ((CellDataType)dt.Rows[0]["B"]).StrValue);
      Assert.AreEqual("0,0012", ((CellDataType)dt.Rows[0]["C"]).StrValue);
      Assert.AreEqual("1\u00A0234\u00A0567\u00A0890", ((CellDataType)dt.Rows[0]["D"]).StrValue);
      Assert.AreEqual("1234567890", ((CellDataType)dt.Rows[0]["E"]).StrValue);
      Assert.AreEqual("Hello", ((CellDataType)dt.Rows[0]["F"]).StrValue);

      // Both sides go through DateTime.Parse with the current culture, so the check compares date
      // values rather than text, and all three cells in row 1 must give the same day.
      var dtResult = DateTime.Parse(((CellDataType)dt.Rows[1]["A"]).StrValue);
      Assert.AreEqual(DateTime.Parse("15.12.2012"), dtResult);

      dtResult = DateTime.Parse(((CellDataType)dt.Rows[1]["B"]).StrValue);
      Assert.AreEqual(DateTime.Parse("15.12.2012"), dtResult);

      dtResult = DateTime.Parse(((CellDataType)dt.Rows[1]["C"]).StrValue);
      Assert.AreEqual(DateTime.Parse("15.12.2012"), dtResult);
    }

    [TestMethod]
    [DeploymentItem(@"TestData\Invoices\инвойс.xlsx")]
    public void ImportExcel_InvoiceTest()
    {
      var loader = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "инвойс.xlsx"), DateTime.Today);
      loader.GetAllSheetNames();
      var sheetName = loader.GetDefaultSheetName();
      var dt = (DataTable)loader.LoadFromFile(sheetName);

      // The invoice sheet must load as 13 columns and 709 rows, the count the specification test
      // trims from.
      Assert.AreEqual(dt.Columns.Count, 13);
      Assert.AreEqual(dt.Rows.Count, 709);

      // Row 105 is a sample data row: column B keeps its trailing space, and C and E are numeric
      // codes returned as digit strings; these are the columns 2, 3 and 4 later mapped to
      // ArticleDT, Name and TnvedCode.
      var row = dt.Rows[105];
      Assert.AreEqual(((CellDataType)row["B"]).StrValue, "Tiffany ");
      Assert.AreEqual(((CellDataType)row["C"]).StrValue, "14765522");
      Assert.AreEqual(((CellDataType)row["D"]).StrValue, "КОЛЬЦО 18Y 3MM LUCIDA RG 6.5");
      Assert.AreEqual(((CellDataType)row["E"]).StrValue, "7113190000");
    }

    [TestMethod]
    [DeploymentItem(@"TestData\Invoices\ЛенаНавалом.xlsx")]
    public void ImportExcel_LenaNavalomTest()
    {
      var loader = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "ЛенаНавалом.xlsx"), DateTime.Today);
      loader.GetAllSheetNames();
      var sheetName = loader.GetDefaultSheetName();
      var dt = (DataTable)loader.LoadFromFile(sheetName);

      Assert.AreEqual(dt.Columns.Count, 14);
      Assert.AreEqual(dt.Rows.Count, 139);

      // Row 25 of this second layout checks the same column letters holding a number, a code, a
      // text description and a mixed letter-and-digit value.
      var row = dt.Rows[25];
      Assert.AreEqual(((CellDataType)row["B"]).StrValue, "21");
      Assert.AreEqual(((CellDataType)row["C"]).StrValue, "8407343009");
      Assert.AreEqual(((CellDataType)row["D"]).StrValue, "двигатель бензиновый б/у");
      Assert.AreEqual(((CellDataType)row["E"]).StrValue, "3RZ 2262269");
    }

    [TestMethod]
    [DeploymentItem(@"TestData\Invoices\инвойс.xlsx")]
    public void ImportExcel_CreateSpecificationTest()
    {
      var loader = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "инвойс.xlsx"), DateTime.Today);
      var sheetName = loader.GetDefaultSheetName();
      using var dt = loader.LoadFromFile(sheetName);
      // Row 0 is deleted twice to drop the first two rows, then the last row goes; from the 709
      // rows asserted above that leaves 709 - 3 = 706, the product count asserted below.
      dt.Rows[0].Delete();
      dt.Rows[0].Delete();
      dt.Rows[dt.Rows.Count - 1].Delete();
      ((ExDataColumn)dt.Columns[2]).ParameterInfo = new ParameterInfo() { ParameterType = ParameterType.ArticleDT };
      ((ExDataColumn)dt.Columns[3]).ParameterInfo = new ParameterInfo() { ParameterType = ParameterType.Name };
      ((ExDataColumn)dt.Columns[4]).ParameterInfo = new ParameterInfo() { ParameterType = ParameterType.TnvedCode };

      using var document = new ImportDocument(dt);
      Assert.AreEqual(document.CreateSpecification().DocHeader.Products.Count, 706);
    }

    [TestMethod]
    [DeploymentItem(@"TestData\Invoices\инвойс.xlsx")]
    public void ImportExcel_ReCreateSchemaTest()
    {
      var loader = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "инвойс.xlsx"), DateTime.Today);
      var sheetName = loader.GetDefaultSheetName();
      using var dt = loader.LoadFromFile(sheetName);
      dt.Rows[0].Delete();
      dt.Rows[0].Delete();
      dt.Rows[dt.Rows.Count - 1].Delete();
      ((ExDataColumn)dt.Columns[2]).ParameterInfo = new ParameterInfo() { ParameterType = ParameterType.ArticleDT };
      ((ExDataColumn)dt.Columns[3]).ParameterInfo = new ParameterInfo() { ParameterType = ParameterType.Name };
      ((ExDataColumn)dt.Columns[4]).ParameterInfo = new ParameterInfo() { ParameterType = ParameterType.TnvedCode };
      var schemaName = new SchemaName
      {
        Name = "TestSchema"
      };
      // SaveSchema fills the SchemaFields of the object passed in, one entry per table column
      // including unmapped ones, as the count assertion requires.
      ImportSchema.SaveSchema(schemaName, dt);
      Assert.AreEqual(schemaName.SchemaFields.Count, dt.Columns.Count);

      Assert.AreEqual(ImportSchema.SchemaList().Count > 0, true);
      var importSchema = new ImportSchema();
      // ApplySchema finds the schema by name on the same table and must return it with a field for
      // every column.
      var newSchema = importSchema.ApplySchema("TestSchema", dt);
      Assert.AreEqual(newSchema.SchemaFields.Count, dt.Columns.Count);
      // The schema is deleted before saving again under the same name with column 5 (F) also
      // mapped to QtyTransp, and that second save is deleted at the end too.
      ImportSchema.DeleteSchema(newSchema);

      ((ExDataColumn)dt.Columns[5]).ParameterInfo = new ParameterInfo() { ParameterType = ParameterType.QtyTransp };
      var schema = new SchemaName
      {
        Name = "TestSchema"
      };
      ImportSchema.SaveSchema(schema, dt);
      Assert.AreEqual(schema.SchemaFields.Count, dt.Columns.Count);
      ImportSchema.DeleteSchema(schema);
    }
  }
}
