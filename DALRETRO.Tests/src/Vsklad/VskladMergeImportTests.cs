using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Infrastructure.Vsklad;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;

namespace DALRETRO.Tests.Vsklad
{
    [TestClass]
    public class VskladMergeImportTests
    {
        private static ExDataTable CreateTable(Document document, params string[][] rows)
        {
            var table = new ExDataTable(document);
            ExDataColumn[] columns = rows[0].Select(_ => table.AddColumn()).ToArray();
            foreach (string[] values in rows)
            {
                var row = table.NewRow();
                for (int c = 0; c < columns.Length; c++)
                {
                    row[columns[c]] = new CellDataType(columns[c], row, values[c]);
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// Ведомость из файла: строка находится по артикулу, количество записывается только в найденную строку спецификации.
        [TestMethod]
        public void Apply_WritesReplaceValuesToProductsMatchedByKey()
        {
            var document = new Document();
            var dt = new Product { Key = 1, ProductType = VskladProductType.DTProduct, Document = document, GoodsQuantity = 10 };
            var first = new Product { Key = 2, ParentKey = 1, ProductType = VskladProductType.SpecificationProduct, Document = document, Article = "A-1", GoodsQuantity = 4 };
            var second = new Product { Key = 3, ParentKey = 1, ProductType = VskladProductType.SpecificationProduct, Document = document, Article = "a-2", GoodsQuantity = 6 };
            document.Products.Add(dt);
            document.Products.Add(first);
            document.Products.Add(second);

            ExDataTable table = CreateTable(document,
                new[] { "Артикул", "Кол-во" },
                new[] { " A-2 ", "5,5" },
                new[] { "B-9", "1" });
            table.StartRowImport = 2;
            var result = new ResultDataTable(document, table);
            var key = (ExDataColumn)table.Columns[0];
            var replace = (ExDataColumn)table.Columns[1];

            key.KeyParameter = ParameterInfo.Create(VskladParameterType.Article, true);
            replace.ReplaceParameter = ParameterInfo.Create(VskladParameterType.GoodsQuantity, false);

            Assert.IsTrue(table.IsKeyValid);
            // The header row above StartRowImport is never read as a value, so the text "Кол-во"
            // is no error.
            Assert.AreEqual(0, table.ErrorReplaceCells.Count);
            Assert.IsTrue(table.IsExistsCalcReplaceParameter());
            // One result row per product line that no other line is under: the declaration line
            // itself is not merged.
            Assert.AreEqual(2, result.Rows.Count);

            result.Apply();

            // The key is compared trimmed and without regard to case.
            Assert.AreEqual<decimal?>(5.5m, second.GoodsQuantity);
            Assert.AreEqual<decimal?>(4, first.GoodsQuantity);
            Assert.AreEqual<decimal?>(10, dt.GoodsQuantity);
            Assert.IsTrue(document.IsChanged);
        }

        /// Ошибочная ячейка считается до исправления; снятие назначения снимает и её ошибку.
        [TestMethod]
        public void UnreadableCell_IsAnErrorUntilEditedOrUnassigned()
        {
            var document = new Document();
            ExDataTable table = CreateTable(document, new[] { "A-1", "abc" }, new[] { "", "2" });
            var key = (ExDataColumn)table.Columns[0];
            var replace = (ExDataColumn)table.Columns[1];

            replace.ReplaceParameter = ParameterInfo.Create(VskladParameterType.Brutto, false);
            Assert.AreEqual(1, table.ErrorReplaceCells.Count);
            Assert.IsFalse(table.IsKeyValid);

            // An empty key cannot find a product, so it is an error on the key side.
            key.KeyParameter = ParameterInfo.Create(VskladParameterType.Article, true);
            Assert.AreEqual(1, table.ErrorKeyCells.Count);

            var bad = (CellDataType)table.Rows[0][replace];
            bad.StrValue = "1 234,5";
            Assert.AreEqual(0, table.ErrorReplaceCells.Count);
            Assert.AreEqual(1234.5m, bad.ReplaceValue);

            key.KeyParameter = null;
            Assert.AreEqual(0, table.ErrorKeyCells.Count);
            Assert.IsFalse(table.IsKeyValid);
        }
    }
}
