/*
 * Exports one product through ExportExcel.Export with columns whose titles differ from the
 * product's property names, then reopens the workbook to confirm that each cell was filled
 * according to the column's ParameterType. The temp file is removed in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AwesomeAssertions;
using ClosedXML.Excel;
using DALRETRO.AppServices.DataSets;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.ProductsEditor
{
    /// <summary>
    /// Выгрузка таблицы товаров в Excel: каждая колонка получает значение товара по своему параметру.
    /// </summary>
    [TestClass]
    public class ExportExcelTests
    {
        [ClassInitialize]
        public static void Init(TestContext context)
        {
            // Products need this type set up once per process, so the guard skips it when another
            // test class has already run it.
            if (!UserFieldsHelper.IsInitialized)
                UserFieldsHelper.InitType(null);
        }

        [TestMethod]
        public void Export_ColumnsNamedOtherThanTheProperty_GetTheProductsValues()
        {
            var file = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".xlsx");
            var columns = new List<ExportColumnInfo>
            {
                new ExportColumnInfo { ParameterType = ParameterType.Name, Title = "Наименование" },
                new ExportColumnInfo { ParameterType = ParameterType.ProductBrand, Title = "Марка" },
                new ExportColumnInfo { ParameterType = ParameterType.ProductModel, Title = "Модель" },
                new ExportColumnInfo { ParameterType = ParameterType.None, Title = "Нет значения" },
                new ExportColumnInfo { ParameterType = ParameterType.QtyTransp, Title = "Количество" },
            };
            try
            {
                // Data starts at row 2. A column with ParameterType.None gets an empty cell, and
                // QtyTransp, a decimal, comes back as a number, so it is read with GetDouble.
                ExportExcel.Export(file, columns, new[] { new Product { Name = "НАСОС", Brand = "GRUNDFOS", Model = "CR 10", QtyTransp = 2m } });

                using (var book = new XLWorkbook(file))
                {
                    var sheet = book.Worksheet(1);
                    sheet.Cell(2, 1).GetString().Should().Be("НАСОС");
                    sheet.Cell(2, 2).GetString().Should().Be("GRUNDFOS");
                    sheet.Cell(2, 3).GetString().Should().Be("CR 10");
                    sheet.Cell(2, 4).GetString().Should().BeEmpty();
                    sheet.Cell(2, 5).GetDouble().Should().Be(2);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
