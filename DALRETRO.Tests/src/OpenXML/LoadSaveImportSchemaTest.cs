/*
 * Covers saving a named import schema built from the invoice table's column mappings, applying it
 * back onto a table, and keeping a calculated column across loads. Each test trims the table the
 * same way, drops the first two rows and the last, and maps columns 2 to 4 to ArticleDT, Name and
 * TnvedCode. It then calls SaveSchema, optionally SchemaList and ApplySchema, and DeleteSchema
 * last. Names with a Guid suffix keep separate runs from sharing a schema name.
 */
using System;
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
  public class LoadSaveImportSchemaTest : BaseDbTest
  {
    [TestMethod]
    [DeploymentItem(@"TestData\Invoices\инвойс.xlsx")]
    public void LoadSaveImportSchema_CreateSchemaTest()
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
      var name = "TestSchema";
      var schemaName = new SchemaName
      {
        Name = name
      };
      // SaveSchema populates SchemaFields on the object passed in with one field per column, so
      // for this sheet its count is 13.
      ImportSchema.SaveSchema(schemaName, dt);
      Assert.AreEqual(schemaName.SchemaFields.Count, dt.Columns.Count);

      ImportSchema.DeleteSchema(schemaName);
    }

    [TestMethod]
    [DeploymentItem(@"TestData\Invoices\инвойс.xlsx")]
    public void LoadSaveImportSchema_LoadSchemaTest()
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
      // A Guid suffix gives the schema a name no earlier run or other test used, so the lookup by
      // name below targets this save.
      var schemaName = "TestSchema-" + Guid.NewGuid().ToString();
      var schema = new SchemaName
      {
        Name = schemaName
      };
      ImportSchema.SaveSchema(schema, dt);
      Assert.AreEqual(schema.SchemaFields.Count, dt.Columns.Count);

      // The list is read after saving, so it holds at least one entry for the delete at the end.
      var list = ImportSchema.SchemaList();
      var importSchema = new ImportSchema();
      // Applied to the same table that was mapped before saving: the returned schema must carry
      // the requested name and the three columns must still hold their parameter types.
      Assert.AreEqual(importSchema.ApplySchema(schemaName, dt).Name, schemaName);
      Assert.AreEqual(((ExDataColumn)dt.Columns[2]).ParameterInfo.ParameterType, ParameterType.ArticleDT);
      Assert.AreEqual(((ExDataColumn)dt.Columns[3]).ParameterInfo.ParameterType, ParameterType.Name);
      Assert.AreEqual(((ExDataColumn)dt.Columns[4]).ParameterInfo.ParameterType, ParameterType.TnvedCode);

      // Removes the first entry of the list read after saving, not the schema object saved above.
      ImportSchema.DeleteSchema(list[0]);
    }

    [TestMethod]
    [DeploymentItem(@"TestData\Invoices\инвойс.xlsx")]
    public void LoadSaveImportSchema_SaveCalcColumn()
    {
      var loader = new ExcelLoader(Path.Combine(ImportHelper.GetCurrentPath(), "инвойс.xlsx"), DateTime.Today);
      var sheetName = loader.GetDefaultSheetName();
      var schemaName = "TestSchema-" + Guid.NewGuid().ToString();
      // Declared outside the using blocks so the column count from the first table can be checked
      // against the second.
      int count;
      using (var dt = loader.LoadFromFile(sheetName))
      {
        dt.Rows[0].Delete();
        dt.Rows[0].Delete();
        dt.Rows[dt.Rows.Count - 1].Delete();
        ((ExDataColumn)dt.Columns[2]).ParameterInfo = new ParameterInfo()
          {ParameterType = ParameterType.ArticleDT};
        ((ExDataColumn)dt.Columns[3]).ParameterInfo = new ParameterInfo()
          {ParameterType = ParameterType.Name};
        ((ExDataColumn)dt.Columns[4]).ParameterInfo = new ParameterInfo()
          {ParameterType = ParameterType.TnvedCode};
        // An expression naming a column in brackets becomes a calculated column and is evaluated
        // before the count is taken, so count includes it.
        var excresssion = "[столбец3]";
        var ecpressionCol = dt.AddExpressionColumn(excresssion);
        ecpressionCol.Evaluate();
        count = dt.Columns.Count;
        var schema = new SchemaName
        {
          Name = schemaName
        };
        ImportSchema.SaveSchema(schema, dt);
        // The field count includes the expression column, since the table now has one more column
        // than the sheet.
        Assert.AreEqual(schema.SchemaFields.Count, dt.Columns.Count);
      }

      // A fresh table is loaded and trimmed, but no parameter types are set and no expression
      // column is added, so the column count and types asserted below must come from ApplySchema.
      using (var dt = loader.LoadFromFile(sheetName))
      {
        dt.Rows[0].Delete();
        dt.Rows[0].Delete();
        dt.Rows[dt.Rows.Count - 1].Delete();
        var list = ImportSchema.SchemaList();
        var importSchema = new ImportSchema();
        Assert.AreEqual(importSchema.ApplySchema(schemaName, dt).Name, schemaName);
        Assert.AreEqual(count, dt.Columns.Count, "table.Columns.Count is unexpected after load scheme!");
        Assert.AreEqual(((ExDataColumn) dt.Columns[2]).ParameterInfo.ParameterType, ParameterType.ArticleDT);
        Assert.AreEqual(((ExDataColumn) dt.Columns[3]).ParameterInfo.ParameterType, ParameterType.Name);
        Assert.AreEqual(((ExDataColumn) dt.Columns[4]).ParameterInfo.ParameterType, ParameterType.TnvedCode);

        // Cleanup removes the first listed schema, read before the apply call.
        ImportSchema.DeleteSchema(list[0]);
      }
    }
  }
}
