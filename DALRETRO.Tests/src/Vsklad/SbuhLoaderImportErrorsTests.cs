using System.Linq;
using System.Xml.Linq;
using DALRETRO;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Models.Vsklad;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AwesomeAssertions;
using TemplateXform;

namespace DALRETRO.Tests.Vsklad
{
    /// <summary>
    /// Integration-тесты сбора ошибок загрузки <see cref="FileImportResult"/> в SbuhLoader
    /// (<c>LoadDTElCopy</c>) и проверки длины значений в <c>VskladDataContext</c>.
    /// </summary>
    [TestClass]
    public class SbuhLoaderImportErrorsTests : BaseDbTest
    {
        /// <summary>
        /// Загружает фикстуру из встроенных ресурсов и прогоняет её через
        /// <see cref="TemplateXform.Converter"/> — получается полный-формат документ (ESADout_CU).
        /// </summary>
        private static XDocument ConvertToElCopy(string name)
        {
            var resourceName = "DALRETRO.Tests.Vsklad.Fixtures." + name;
            using (var stream = typeof(SbuhLoaderImportErrorsTests).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new System.InvalidOperationException("Embedded fixture not found: " + resourceName);
                // Returns the converted template, not the raw fixture, because LoadDTElCopy reads
                // the full-format document.
                return Converter.Convert(XDocument.Load(stream));
            }
        }

        /// <summary>
        /// Заменяет значение первого дочернего элемента <c>GrossWeightQuantity</c> тега
        /// <c>ESADout_CUGoods</c> с индексом <paramref name="goodsIndex"/> на нечисловое,
        /// чтобы разбор числа в <c>LoadDTElCopy</c> завершился ошибкой.
        /// </summary>
        private static XElement CorruptGrossWeight(XDocument elCopy, int goodsIndex)
        {
            // ElementAt throws if the document has fewer goods than goodsIndex + 1.
            var goods = elCopy.Descendants().Where(e => e.Name.LocalName == "ESADout_CUGoods").ElementAt(goodsIndex);
            // Only the first GrossWeightQuantity inside that goods item is changed, so exactly one
            // parse error is expected.
            var grossWeight = goods.Descendants().First(e => e.Name.LocalName == "GrossWeightQuantity");
            grossWeight.Value = "не число";
            return goods;
        }

        /// <summary>
        /// Плохое значение в теге товара — в результат импорта
        /// собирается одна ошибка, импорт не обрывается (загрузка завершилась без
        /// исключения, товаров столько же, сколько при чистой загрузке).
        /// </summary>
        [TestMethod]
        public void LoadDTElCopy_BadGoodsValue_CollectsErrorAndContinues()
        {
            var elCopy = ConvertToElCopy("keden_sok.xml");
            CorruptGrossWeight(elCopy, 0);

            var result = new FileImportResult();
            // Passing a FileImportResult switches the loader to collecting errors; the other
            // arguments are the same as in the clean load below, so the product counts can be
            // compared.
            var doc = SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 20m, false, false, result);

            result.Errors.Should().HaveCount(1);
            result.Errors[0].Type.Should().Be(FileImportErrorType.LoadError);
            // The title must name the tag and the goods item so the user can find the bad value.
            result.Errors[0].Title.Should().Contain("Не удалось загрузить тег \"GrossWeightQuantity\"").And
                .Contain("товар №");
            result.Errors[0].Details.Should().Contain("не число");

            // Сравнение с чистой загрузкой того же документа: товаров столько же (одна ошибка,
            // а не потеря или дублирование всего блока).
            var clean = SbuhLoader.LoadDTElCopy(ConvertToElCopy("keden_sok.xml"),
                false, false, false, false, false, " ", 20m, false, false, null);
            // An equal count shows that the bad value neither dropped nor duplicated the goods
            // item.
            doc.Products.Count.Should().Be(clean.Products.Count);
        }

        /// <summary>
        /// Несколько плохих значений в разных свойствах одного товара —
        /// все собираются за один проход, загрузка не обрывается на первом.
        /// </summary>
        [TestMethod]
        public void LoadDTElCopy_MultipleBadValues_CollectsAllErrorsInOnePass()
        {
            var elCopy = ConvertToElCopy("keden_sok.xml");
            var goods = elCopy.Descendants().Where(e => e.Name.LocalName == "ESADout_CUGoods").ElementAt(0);
            goods.Descendants().First(e => e.Name.LocalName == "GrossWeightQuantity").Value = "не число";
            // Two different properties of the same item are broken to show that the first error
            // does not skip the rest of the item.
            goods.Descendants().First(e => e.Name.LocalName == "NetWeightQuantity").Value = "тоже не число";

            var result = new FileImportResult();
            SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 20m, false, false, result);

            result.Errors.Should().HaveCount(2);
            result.Errors.Should().Contain(e => e.Title.Contains("GrossWeightQuantity"));
            result.Errors.Should().Contain(e => e.Title.Contains("NetWeightQuantity"));
        }

        /// <summary>
        /// Чистый xml — ошибок нет, товары загружены.
        /// </summary>
        [TestMethod]
        public void LoadDTElCopy_GoodFile_NoErrors()
        {
            var elCopy = ConvertToElCopy("keden_sok.xml");

            var result = new FileImportResult();
            var doc = SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 20m, false, false, result);

            result.HasErrors.Should().BeFalse();
            doc.Products.Should().NotBeEmpty();
        }

        /// <summary>
        /// Значение длиннее допустимой длины колонки записывается в ошибку результата
        /// импорта с именем свойства, самим значением и максимальной длиной.
        /// </summary>
        [TestMethod]
        public void AppendLengthViolations_NamesFieldAndValue()
        {
            // "ИМп" has three characters against a limit of 2, so exactly one length violation is
            // expected.
            var doc = new Document { CustomsProcedure = "ИМп" };
            var lengths = new System.Collections.Generic.Dictionary<string, int> { ["CustomsProcedure"] = 2 };
            var result = new FileImportResult();

            // The second dictionary is left empty so that only the Document-level limit applies.
            VskladDataContext.AppendLengthViolations(doc, lengths, new System.Collections.Generic.Dictionary<string, int>(), result);

            result.Errors.Should().HaveCount(1);
            result.Errors[0].Title.Should().Contain("CustomsProcedure");
            result.Errors[0].Details.Should().Contain("ИМп").And.Contain("максимум 2");
        }

        /// <summary>
        /// Без результата импорта ошибка значения не собирается:
        /// исключение уходит наружу, как и раньше.
        /// </summary>
        [TestMethod]
        public void LoadDTElCopy_WithoutImportResult_ThrowsAsBefore()
        {
            var elCopy = ConvertToElCopy("keden_sok.xml");
            CorruptGrossWeight(elCopy, 0);

            // With a null result the parse error is not collected and the FormatException from
            // number parsing reaches the caller.
            new System.Action(() => SbuhLoader.LoadDTElCopy(elCopy, false, false, false, false, false, " ", 20m, false, false, null))
                .Should().Throw<System.FormatException>();
        }

    }
}
