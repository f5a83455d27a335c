/*
 * Extracts embedded .xd3 fixtures to temporary files, converts them with TransformXD3ToElCopy and
 * loads the result through SbuhLoader.LoadDTElCopy. The tests then check how marking codes and
 * weights land on the loaded products. The expected codes are also read straight from the raw XML
 * inside the same fixture's zip package, so the loader's output is compared with its own source
 * document. DT products and specification products are told apart by ProductType and linked by
 * DTProductNumber. Each helper deletes its temporary file in a finally block, and each test loads
 * its own document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ionic.Zip;
using SbuhLoaderXd3 = DALRETRO.AppServices.Vsklad.SbuhLoader;
using TransformXD3 = DALRETRO.AppServices.Vsklad.TransformXD3ToElCopy;

namespace DALRETRO.Tests.Vsklad
{
    [Microsoft.VisualStudio.TestTools.UnitTesting.TestClass]
    public class VskladMarkingCodesFromXD3Tests : BaseDbTest
    {
        /// <summary>
        /// Декларация, в товарах которой несколько товаров спецификации с собственными кодами маркировки.
        /// </summary>
        private const string GroupedRowsFixture = "9815_dt_grouped_rows.xd3";

        /// <summary>
        /// Один товар ДТ с одним товаром спецификации и 59 кодами маркировки в графе 31.13.
        /// </summary>
        private const string SingleRowFixture = "9815_dt_single_row_59_codes.xd3";

        /// <summary>Номер товара ДТ, вес которого распределяется по товарам спецификации.</summary>
        private const int GoodsWithChangedWeight = 5;

        /// <summary>
        /// Количество кодов маркировки в графе 31.13 каждого из товаров ДТ.
        /// </summary>
        private static readonly int[] ExpectedMarkingCodeCountsByGoods = { 75, 176, 54, 30, 15, 8, 47, 16, 26, 26 };

        /// <summary>
        /// Копирует встроенный ресурс фикстуры во временный файл и возвращает путь к нему.
        /// </summary>
        private static string ExtractFixture(string name)
        {
            // The GUID in the name keeps repeated or parallel extractions of the same fixture from
            // overwriting each other; the fixture name comes last, so the .xd3 extension is kept.
            string path = Path.Combine(Path.GetTempPath(), "dalretro_9815_" + Guid.NewGuid().ToString("N") + "_" + name);
            using (Stream source = typeof(VskladMarkingCodesFromXD3Tests).Assembly
                .GetManifestResourceStream("DALRETRO.Tests.Vsklad.Fixtures." + name))
            {
                // GetManifestResourceStream gives null for an unknown name, so this assert fails
                // with the fixture name instead of a NullReferenceException at CopyTo.
                Microsoft.VisualStudio.TestTools.UnitTesting.Assert.IsNotNull(source, "Не найден встроенный ресурс фикстуры " + name);
                using (FileStream destination = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    source.CopyTo(destination);
                }
            }
            return path;
        }

        /// <summary>
        /// Загружает фикстуру: преобразование в формат ElCopy и SbuhLoader.LoadDTElCopy без
        /// дополнительных настроек описания.
        /// </summary>
        private static DALRETRO.Domain.Models.Vsklad.Document LoadFixture(string name)
        {
            string fileName = ExtractFixture(name);
            try
            {
                // Transform takes a file path, which is why the fixture is written to disk first.
                XDocument elCopy = TransformXD3.Transform(fileName);
                // The named arguments turn every description option off, so user settings cannot
                // change product names or codes.
                return SbuhLoaderXd3.LoadDTElCopy(
                    elCopy,
                    addVINInDescription: false,
                    AddArticleToDescription: false,
                    Add_FullDescriptionCom_ToDescription: false,
                    Add_CommercialName_ToDescription: false,
                    not_AddModelName_ToDescription: false,
                    separator_CommercialName_Name: " ",
                    RateNDS: 20);
            }
            finally
            {
                // Runs even when Transform or the load throws, so no temporary file is left
                // behind.
                if (File.Exists(fileName)) File.Delete(fileName);
            }
        }

        /// <summary>Коды маркировки графы 31.13 каждого товара ДТ, по товарам в порядке документа.</summary>
        private static List<List<string>> ReadMarkingCodesFromXD3(string name)
        {
            string fileName = ExtractFixture(name);
            try
            {
                XDocument document = LoadXD3ForTest(fileName);
                // Walks Goodys/Item/g31/G31_13/CodeRanges/Item and takes each range's First value,
                // giving one inner list for each goods item in document order; if a goods item
                // lacks one of these elements, Element returns null and the chain throws.
                return document.Root.Element("Goodys").Elements("Item").Select(goody =>
                    goody.Element("g31").Element("G31_13").Element("CodeRanges").Elements("Item")
                        .Select(range => range.Element("First").Value).ToList()).ToList();
            }
            finally
            {
                if (File.Exists(fileName)) File.Delete(fileName);
            }
        }

        private static XDocument LoadXD3ForTest(string fileName)
        {
            // The zip entry named xd3 holds the XML; XDocument.Load reads the whole stream before
            // the reader and the package are disposed.
            using (ZipFile package = ZipFile.Read(fileName))
            using (Ionic.Crc.CrcCalculatorStream reader = package["xd3"].OpenReader())
            {
                return XDocument.Load(reader);
            }
        }

        private static List<DALRETRO.Domain.Models.Vsklad.Product> SpecificationProductsOf(DALRETRO.Domain.Models.Vsklad.Document document, int dtProductNumber)
        {
            // Where keeps load order; an empty list means no specification product was created for
            // that DT product number.
            return document.Products
                .Where(p => p.ProductType == DALRETRO.Domain.Enum.VskladProductType.SpecificationProduct
                            && p.DTProductNumber == dtProductNumber)
                .ToList();
        }

        private static string MarkingCodeOfSpecificationProduct(DALRETRO.Domain.Models.Vsklad.Document document, int specificationProductNumber)
        {
            // Single throws when no specification product or more than one carries this number, so
            // the lookup also checks that the numbers are unique across the document.
            return document.Products
                .Single(p => p.ProductType == DALRETRO.Domain.Enum.VskladProductType.SpecificationProduct
                             && p.SpecificationProductNumber == specificationProductNumber)
                .MarkingCode;
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void LoadFromXD3_GroupedRows_DealsEveryMarkingCodeToItsOwnSpecificationProduct()
        {
            DALRETRO.Domain.Models.Vsklad.Document document = LoadFixture(GroupedRowsFixture);
            List<List<string>> markingCodesByGoods = ReadMarkingCodesFromXD3(GroupedRowsFixture);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(ExpectedMarkingCodeCountsByGoods.Length, markingCodesByGoods.Count, "Товаров ДТ в фикстуре");

            var loadedCodes = new List<string>();
            // Index i stands for DT product i+1; for example, index 0 expects 75 codes in the
            // source and 75 specification products for DT product 1.
            for (int index = 0; index < ExpectedMarkingCodeCountsByGoods.Length; index++)
            {
                int dtProductNumber = index + 1;
                int expectedCount = ExpectedMarkingCodeCountsByGoods[index];
                List<string> markingCodes = markingCodesByGoods[index];

                Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(expectedCount, markingCodes.Count, "Кодов в графе 31.13 товара " + dtProductNumber);

                List<DALRETRO.Domain.Models.Vsklad.Product> specificationProducts = SpecificationProductsOf(document, dtProductNumber);
                // Equal counts are checked first, since a one-to-one split needs exactly one
                // specification product for each code.
                Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(expectedCount, specificationProducts.Count, "Товаров спецификации у товара ДТ " + dtProductNumber);

                // Каждый код маркировки попадает ровно в один товар спецификации,
                // вместе они совпадают с кодами графы 31.13 товара ДТ.
                List<string> productCodes = specificationProducts.Select(p => p.MarkingCode).ToList();
                Microsoft.VisualStudio.TestTools.UnitTesting.Assert.IsTrue(productCodes.All(code => !string.IsNullOrEmpty(code)), "У каждого товара спецификации товара ДТ " + dtProductNumber + " должен быть код маркировки");
                // ", " is the separator of the joined list in the single-row case, so finding it
                // here would mean one product had received several codes.
                Microsoft.VisualStudio.TestTools.UnitTesting.Assert.IsTrue(productCodes.All(code => !code.Contains(", ")), "Товар спецификации товара ДТ " + dtProductNumber + " не должен получать список кодов");
                // AreEquivalent ignores order but counts duplicates, so each code of the goods
                // item must land on exactly one of its specification products.
                Microsoft.VisualStudio.TestTools.UnitTesting.CollectionAssert.AreEquivalent(markingCodes, productCodes, "Коды товара ДТ " + dtProductNumber + " должны разойтись по его товарам спецификации один к одному");

                loadedCodes.AddRange(productCodes);
            }

            // Все 473 кода маркировки декларации доходят до товаров спецификации по одному разу.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(473, loadedCodes.Count, "Всего кодов маркировки в ДТ");
            // Distinct over all goods items catches a code handed to the products of two different
            // DT products, which the per-item check cannot see; the expected counts sum to
            // 75+176+54+30+15+8+47+16+26+26 = 473.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(473, loadedCodes.Distinct().Count(), "Ни один код маркировки не должен повториться");
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void LoadFromXD3_GroupedRows_MatchesMarkingCodesBySpecificationProductNumber()
        {
            DALRETRO.Domain.Models.Vsklad.Document document = LoadFixture(GroupedRowsFixture);

            // Код маркировки привязывается к товару спецификации по его порядковому номеру.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("0104066555911839213897451HCG5FW", MarkingCodeOfSpecificationProduct(document, 1));
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("0104066555911839213897451OQN35D", MarkingCodeOfSpecificationProduct(document, 75));

            // 114 and 115 both sit inside goods 2 but have codes with different leading digits, so
            // the numbering is checked where the code changes within one DT product.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("0104066555935910213897762GK0F9S", MarkingCodeOfSpecificationProduct(document, 76));
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("0104066555935927213897762ADBG5H", MarkingCodeOfSpecificationProduct(document, 114));
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("0104066555938119213897800J6QATE", MarkingCodeOfSpecificationProduct(document, 115));
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual("0104066555999219213899085XQ9EL6", MarkingCodeOfSpecificationProduct(document, 305));
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void LoadFromXD3_GroupedRows_AllocatesChangedDtWeightOverSpecificationProducts()
        {
            DALRETRO.Domain.Models.Vsklad.Document document = LoadFixture(GroupedRowsFixture);
            // Single also asserts that there is exactly one DT product with number 5.
            DALRETRO.Domain.Models.Vsklad.Product dtProduct = document.Products.Single(p =>
                p.ProductType == DALRETRO.Domain.Enum.VskladProductType.DTProduct && p.DTProductNumber == GoodsWithChangedWeight);
            List<DALRETRO.Domain.Models.Vsklad.Product> specificationProducts = SpecificationProductsOf(document, GoodsWithChangedWeight);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(15, specificationProducts.Count);

            // Сумма весов товаров спецификации равна весу товара ДТ.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual((decimal?)25m, dtProduct.Brutto);
            // The comparison is exact decimal equality: 25 spread over 15 products does not divide
            // evenly, so any rounding remainder left unallocated would make the sums differ.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(dtProduct.Brutto, specificationProducts.Sum(p => p.Brutto));
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(dtProduct.Netto, specificationProducts.Sum(p => p.Netto));
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void LoadFromXD3_SingleRowWithManyCodes_KeepsWholeListOnTheOnlyProduct()
        {
            DALRETRO.Domain.Models.Vsklad.Document document = LoadFixture(SingleRowFixture);
            // Single fails if the fixture holds more than one goods item.
            List<string> markingCodes = ReadMarkingCodesFromXD3(SingleRowFixture).Single();
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(59, markingCodes.Count);

            // Единственный товар спецификации получает все 59 кодов графы 31.13 через ", ".
            List<DALRETRO.Domain.Models.Vsklad.Product> specificationProducts = SpecificationProductsOf(document, 1);
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(1, specificationProducts.Count);
            // The codes are compared as one joined string, so the loader must also keep the order
            // in which the ranges appear in CodeRanges.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(string.Join(", ", markingCodes), specificationProducts[0].MarkingCode);
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void LoadFromXD3_GroupedRows_KeepsNoMarkingCodesOnDTProducts()
        {
            // Every product that is not a specification product counts here; the fixture has ten
            // goods items, so ten such products are expected.
            List<DALRETRO.Domain.Models.Vsklad.Product> dtProducts = LoadFixture(GroupedRowsFixture).Products
                .Where(p => p.ProductType != DALRETRO.Domain.Enum.VskladProductType.SpecificationProduct).ToList();
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.AreEqual(10, dtProducts.Count);

            // Коды маркировки остаются только на товарах спецификации.
            Microsoft.VisualStudio.TestTools.UnitTesting.Assert.IsTrue(dtProducts.All(p => string.IsNullOrEmpty(p.MarkingCode)));
        }
    }
}
