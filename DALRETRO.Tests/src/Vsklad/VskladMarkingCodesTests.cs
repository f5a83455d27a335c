/*
 * Tests how SbuhLoader.LoadDTElCopy turns in-memory customs declaration XML into a Document. Each
 * specification product should get its own marking code, NTIN and GTIN, and specific rates should
 * be formatted. The tests also check that XmlReport splits joined code lists per product and that
 * VskladDataContext round-trips these fields. The builder helpers assemble an ESADout_CU tree from
 * Row descriptions, each Row becoming one GoodsGroupDescription. Load feeds that tree to the
 * loader, and the query helpers pick products by type, DTProductNumber or ParentKey, ordered by
 * Key. Init gives every test a fresh _testDocId, and Cleanup deletes the database rows with that
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Vsklad
{
    /// <summary>
    /// Коды маркировки и NTIN/GTIN в ДТ-ЭК и товарах ЭКД относятся к товарной позиции через
    /// GoodsGroupDescription → SpecificationData (ID позиции + ProductNumber).
    /// Документы строятся в памяти, загружаются через SbuhLoader и сохраняются через VskladDataContext.
    /// </summary>
    [TestClass]
    public class VskladMarkingCodesTests : BaseDbTest
    {
        /// <summary>
        /// Goods-level elements go in NsCatESAD, quantity elements in NsCatRu, and the shipment and
        /// goods containers in NsMain. The root ESADout_CU itself is created without a namespace.
        /// </summary>
        private static readonly XNamespace NsCatESAD = "urn:customs.ru:CUESADCommonAggregateTypesCust:5.0.7";
        private static readonly XNamespace NsCatRu = "urn:customs.ru:CommonAggregateTypes:5.0.7";
        private static readonly XNamespace NsMain = "urn:customs.ru:Information:CustomsDocuments:ESADout_CU:5.0.7";

        /// <summary>
        /// Document ID for the tests that build a Document by hand. The database tests save under
        /// it, and Cleanup deletes by it, so a new value per test keeps runs from touching each
        /// other's rows.
        /// </summary>
        private Guid _testDocId;

        [TestInitialize]
        public void Init()
        {
            _testDocId = Guid.NewGuid();
        }

        [TestCleanup]
        public void Cleanup()
        {
            // Runs on the shared SessionManager.Connection in one batch with a single @id
            // parameter. Rows in Invoice.Products are deleted before the Invoice.Documents row.
            using (var command = SessionManager.Connection.CreateCommand())
            {
                command.CommandText = @"DELETE Invoice.Products WHERE DocumentID = @id;
                                    DELETE Invoice.Documents WHERE ID = @id";
                command.Parameters.AddWithValue("@id", _testDocId);
                command.ExecuteNonQuery();
            }
        }

        #region Построение ЭКД с кодами маркировки

        /// <summary>
        /// Builds one GoodsGroupInformation from a Row. The child order is: the SpecificationData
        /// instruction if there are position numbers, then Ntin and Gtin if non-null, then one
        /// MarkingCode per code, then the quantity block. Each position becomes a Product with a
        /// deterministic ID, an Identifier padded to four digits (7 gives "ART-0007"), its
        /// ProductNumber and quantity 1.
        /// </summary>
        private static XElement BuildGoodsGroupInformation(Row row)
        {
            var giGGI = new XElement(NsCatESAD + "GoodsGroupInformation");
            if (row.SpecificationProductNumbers != null)
            {
                // Под-документ SpecificationData в инструкции обработки
                var specData = new XElement("Data", row.SpecificationProductNumbers.Select(number =>
                    new XElement("Product",
                        new XElement("ID", GuidOfSpecificationProduct(number).ToString()),
                        new XElement("Identifier", "ART-" + number.ToString("D4", CultureInfo.InvariantCulture)),
                        new XElement("ProductNumber", number.ToString(CultureInfo.InvariantCulture)),
                        new XElement("GoodsQuantity", "1"))));
                // The Data element is serialized without formatting and carried as the text of a
                // processing instruction, not as a child element. The loader must therefore parse
                // that text as XML to find the positions.
                giGGI.Add(new XProcessingInstruction("SpecificationData",
                    specData.ToString(SaveOptions.DisableFormatting)));
            }
            if (row.Ntin != null)
            {
                giGGI.Add(new XElement(NsCatESAD + "Ntin", row.Ntin));
            }
            if (row.Gtin != null)
            {
                giGGI.Add(new XElement(NsCatESAD + "Gtin", row.Gtin));
            }
            // Codes are added verbatim, blank and whitespace-only ones included. The blank-element
            // test relies on the loader, not this builder, dropping them.
            foreach (var code in row.Codes)
            {
                giGGI.Add(new XElement(NsCatESAD + "MarkingCode", code));
            }
            // GoodsQuantity comes from ProductCount. Row.Of(new[] { 1, 2 }) gives "2", and a Row
            // without SpecificationData gives "1".
            giGGI.Add(new XElement(NsCatESAD + "GoodsGroupQuantity",
                new XElement(NsCatRu + "GoodsQuantity", row.ProductCount.ToString(CultureInfo.InvariantCulture)),
                new XElement(NsCatRu + "MeasureUnitQualifierName", "ШТ"),
                new XElement(NsCatRu + "MeasureUnitQualifierCode", "796")));
            return giGGI;
        }

        /// <summary>
        /// Places the four bytes of the number at the start of a 16-byte array and leaves the rest
        /// zero. The same number therefore always yields the same ID, here and in
        /// BuildAutomobileElCopy. On a little-endian machine, 1 gives
        /// 00000001-0000-0000-0000-000000000000.
        /// </summary>
        private static Guid GuidOfSpecificationProduct(int number)
        {
            var bytes = new byte[16];
            BitConverter.GetBytes(number).CopyTo(bytes, 0);
            return new Guid(bytes);
        }

        /// <summary>
        /// ELCopy, где каждый набор строк — отдельный товар ESADout_CUGoods,
        /// а строки товара становятся группами GoodsGroupDescription.
        /// </summary>
        private static XDocument BuildElCopy(params Row[][] goodsRows)
        {
            // Outer array index i becomes a goods with GoodsNumeric i + 1, and each inner Row
            // becomes a GoodsGroupDescription described as "товар i+1". The ToArray calls build
            // the elements once, in order, before they are attached.
            object[] goodsXml = goodsRows
                .Select((rows, goodsIndex) => (object)new XElement(NsMain + "ESADout_CUGoods",
                    new XElement(NsCatESAD + "GoodsNumeric", (goodsIndex + 1).ToString(CultureInfo.InvariantCulture)),
                    new XElement(NsCatESAD + "GrossWeightQuantity", "0"),
                    new XElement(NsCatESAD + "NetWeightQuantity", "0"),
                    rows.Select(row => (object)new XElement(NsCatESAD + "GoodsGroupDescription",
                        new XElement(NsCatESAD + "GoodsDescription",
                            "товар " + (goodsIndex + 1).ToString(CultureInfo.InvariantCulture)),
                        BuildGoodsGroupInformation(row))).ToArray()))
                .ToArray();
            // The xmlns attributes bind the catESAD_cu and cat_ru prefixes on the root, so the
            // goods elements serialize with those prefixes.
            return new XDocument(
                new XElement("ESADout_CU",
                    new XAttribute(XNamespace.Xmlns + "catESAD_cu", NsCatESAD.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "cat_ru", NsCatRu.NamespaceName),
                    new XElement(NsMain + "ESADout_CUGoodsShipment", goodsXml)));
        }

        /// <summary>
        /// Single throws when the shipment has zero goods or more than one. Callers use it only on
        /// documents built with one goods, to append extra blocks to it.
        /// </summary>
        private static XElement GetSingleGoods(XDocument xdoc)
        {
            return xdoc.Root
                .Element(NsMain + "ESADout_CUGoodsShipment")
                .Elements(NsMain + "ESADout_CUGoods")
                .Single();
        }

        /// <summary>
        /// Добавляет к товару блок <c>Marking/Item</c> с кодами маркировки
        /// (ExportGraph 31.13, ProductNumber 1).
        /// </summary>
        private static void AddDalretroMarkingSecretTags(XElement goods, params string[] codes)
        {
            // Each code becomes an unqualified Marking/Item with ExportGraph "31.13", and every
            // Item carries ProductNumber "1". In the matching test the Row holds no codes, so this
            // block is the only source of marking codes.
            goods.Add(new XElement("Marking",
                codes.Select(code => new XElement("Item",
                    new XElement("ExportGraph", "31.13"),
                    new XElement("ProductNumber", "1"),
                    new XElement("MarkingCode", code)))));
        }

        /// <summary>
        /// Добавляет к товару <c>CIMIdDetails</c> с <c>CIMQuantity</c> и <c>CIMRange/FirstCIMID</c>
        /// на каждый код — без ProductNumber.
        /// </summary>
        private static void AddCimIdDetails(XElement goods, params string[] codes)
        {
            // CIMQuantity is the number of codes (two codes give "2"). Each code gets its own
            // CIMRange holding only FirstCIMID, with no link to a position number.
            goods.Add(new XElement(NsCatESAD + "CIMIdDetails",
                new XElement(NsCatESAD + "CIMQuantity", codes.Length.ToString(CultureInfo.InvariantCulture)),
                codes.Select(code => new XElement(NsCatESAD + "CIMRange",
                    new XElement(NsCatESAD + "FirstCIMID", code)))));
        }

        /// <summary>
        /// ЭКД, где SpecificationData лежит в <c>GoodsAutomobile</c>, а коды маркировки —
        /// в <c>GoodsGroupDescription/GoodsGroupInformation</c>.
        /// </summary>
        private static XDocument BuildAutomobileElCopy(int[] specificationProductNumbers,
            params string[] codes)
        {
            // Unlike BuildGoodsGroupInformation, Data products here carry only ID and
            // ProductNumber. GoodsGroupInformation holds only MarkingCode elements and no quantity
            // block. The SpecificationData instruction sits under GoodsAutomobile, after the group
            // description, not inside GoodsGroupInformation.
            var specData = new XElement("Data", specificationProductNumbers.Select(number =>
                new XElement("Product",
                    new XElement("ID", GuidOfSpecificationProduct(number).ToString()),
                    new XElement("ProductNumber", number.ToString(CultureInfo.InvariantCulture)))));
            var goods = new XElement(NsMain + "ESADout_CUGoods",
                new XElement(NsCatESAD + "GoodsNumeric", "1"),
                new XElement(NsCatESAD + "GrossWeightQuantity", "0"),
                new XElement(NsCatESAD + "NetWeightQuantity", "0"),
                new XElement(NsCatESAD + "GoodsGroupDescription",
                    new XElement(NsCatESAD + "GoodsGroupInformation",
                        codes.Select(code => new XElement(NsCatESAD + "MarkingCode", code)))),
                new XElement(NsMain + "GoodsAutomobile",
                    new XProcessingInstruction("SpecificationData",
                        specData.ToString(SaveOptions.DisableFormatting))));
            return new XDocument(
                new XElement("ESADout_CU",
                    new XAttribute(XNamespace.Xmlns + "catESAD_cu", NsCatESAD.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "cat_ru", NsCatRu.NamespaceName),
                    new XElement(NsMain + "ESADout_CUGoodsShipment", goods)));
        }

        /// <summary>
        /// ELCopy с «головой» (GoodsClassificationCode = 1) и списочными товарами: каждый список — отдельный
        /// ESADout_CUGoods с GoodsNumeric = 1, ListNumeric = номер списка и GoodsClassificationCode = 2.
        /// </summary>
        private static XDocument BuildElCopyWithListGoods(params Row[][] listGoodsRows)
        {
            // The head goods has no GoodsGroupDescription, so it contributes no positions or
            // codes.
            var headGoods = new XElement(NsMain + "ESADout_CUGoods",
                new XElement(NsCatESAD + "GoodsNumeric", "1"),
                new XElement(NsCatESAD + "GoodsClassificationCode", "1"),
                new XElement(NsCatESAD + "GrossWeightQuantity", "0"),
                new XElement(NsCatESAD + "NetWeightQuantity", "0"));
            var goodsXml = new List<object> { headGoods };
            // Every list goods repeats GoodsNumeric "1" and differs only by ListNumeric, which is
            // the 1-based index of its Row[] argument. Codes and positions therefore have to be
            // told apart per list.
            goodsXml.AddRange(listGoodsRows
                .Select((rows, listIndex) => (object)new XElement(NsMain + "ESADout_CUGoods",
                    new XElement(NsCatESAD + "GoodsNumeric", "1"),
                    new XElement(NsCatESAD + "ListNumeric", (listIndex + 1).ToString(CultureInfo.InvariantCulture)),
                    new XElement(NsCatESAD + "GoodsClassificationCode", "2"),
                    new XElement(NsCatESAD + "GrossWeightQuantity", "0"),
                    new XElement(NsCatESAD + "NetWeightQuantity", "0"),
                    rows.Select(row => (object)new XElement(NsCatESAD + "GoodsGroupDescription",
                        new XElement(NsCatESAD + "GoodsDescription",
                            "списочный товар " + (listIndex + 1).ToString(CultureInfo.InvariantCulture)),
                        BuildGoodsGroupInformation(row))).ToArray())));
            return new XDocument(
                new XElement("ESADout_CU",
                    new XAttribute(XNamespace.Xmlns + "catESAD_cu", NsCatESAD.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "cat_ru", NsCatRu.NamespaceName),
                    new XElement(NsMain + "ESADout_CUGoodsShipment", goodsXml.ToArray())));
        }

        /// <summary>
        /// Matches children by ParentKey rather than by DTProductNumber. In the list-goods test
        /// every list has GoodsNumeric 1, so only the parent key separates their positions.
        /// Ordering by Key gives the order in which the loader created them.
        /// </summary>
        private static List<string> MarkingCodesOfChildren(Document document, Product parent)
        {
            return document.Products
                .Where(p => p.ProductType == VskladProductType.SpecificationProduct && p.ParentKey == parent.Key)
                .OrderBy(p => p.Key)
                .Select(p => p.MarkingCode)
                .ToList();
        }

        #endregion

        /// <summary>
        /// Every loader test goes through this one fixed argument list, so differences in the
        /// results come only from the XML.
        /// </summary>
        private static Document Load(XDocument xdoc)
        {
            return SbuhLoader.LoadDTElCopy(xdoc, false, false, false, false, false, " ", 20m, false, false, null);
        }

        /// <summary>
        /// Returns the specification products of one DT product in Key order. The code-sequence
        /// assertions compare against this order.
        /// </summary>
        private static List<Product> SpecificationProductsOf(Document document, int dtProductNumber)
        {
            return document.Products
                .Where(p => p.ProductType == VskladProductType.SpecificationProduct && p.DTProductNumber == dtProductNumber)
                .OrderBy(p => p.Key)
                .ToList();
        }

        /// <summary>
        /// Null MarkingCode values stay in the list, so a test can assert which positions received
        /// nothing.
        /// </summary>
        private static List<string> MarkingCodesOf(Document document, int dtProductNumber)
        {
            return SpecificationProductsOf(document, dtProductNumber).Select(p => p.MarkingCode).ToList();
        }

        /// <summary>
        /// Single fails the test if the loader produced no DT product with that number, or more
        /// than one.
        /// </summary>
        private static Product GetDtProduct(Document document, int dtProductNumber)
        {
            return document.Products.Single(p =>
                p.ProductType == VskladProductType.DTProduct && p.DTProductNumber == dtProductNumber);
        }

        /// <summary>
        /// Appends the index, padded to seven digits, to one fixed prefix. Codes(2) ends in
        /// "0000001" and "0000002", so the codes are distinct and sort in the order they were made.
        /// </summary>
        private static string[] Codes(int count)
        {
            return Enumerable.Range(1, count)
                .Select(i => "010406655591183921389745" + i.ToString("D7", CultureInfo.InvariantCulture))
                .ToArray();
        }

        #region Принцип «1 код маркировки на 1 позицию»

        /// <summary>
        /// One row carries three codes, and two plain rows have no SpecificationData, so each row
        /// counts as a single position. The three codes must land one per position across the three
        /// rows.
        /// </summary>
        [TestMethod]
        public void SbuhLoader_DealsMarkingCodesOneToOne_OverRowsWithoutSpecificationData()
        {
            var document = Load(BuildElCopy(new[]
            {
                new[] { Row.Plain("MARK-001", "MARK-002", "MARK-003"), Row.Plain(), Row.Plain() },
            }));

            CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002", "MARK-003" },
                MarkingCodesOf(document, 1));
        }

        [TestMethod]
        public void SbuhLoader_ReadsMarkingCodesFromDalretroSecretTagsOfDirectXml()
        {
            // Row.Of(new[] { 2, 1 }) lists position 2 first in Data. The assertions look products
            // up by SpecificationProductNumber, so they do not depend on that order.
            var xdoc = BuildElCopy(new[] { new[] { Row.Of(new[] { 2, 1 }) } });
            AddDalretroMarkingSecretTags(GetSingleGoods(xdoc), "MARK-001", "MARK-002");

            var products = SpecificationProductsOf(Load(xdoc), 1);

            Assert.AreEqual("MARK-001", products.Single(p => p.SpecificationProductNumber == 1).MarkingCode);
            Assert.AreEqual("MARK-002", products.Single(p => p.SpecificationProductNumber == 2).MarkingCode);
        }

        [TestMethod]
        public void SbuhLoader_ReadsMarkingCodesFromCimIdDetailsOfDirectXml()
        {
            // The Row carries no codes of its own, so the two expected codes can only come from
            // CIMIdDetails.
            var xdoc = BuildElCopy(new[] { new[] { Row.Of(new[] { 1, 2 }) } });
            AddCimIdDetails(GetSingleGoods(xdoc), "MARK-001", "MARK-002");

            var document = Load(xdoc);

            CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002" },
                MarkingCodesOf(document, 1));
        }

        [TestMethod]
        public void SbuhLoader_DealsMarkingCodesForAutomobileSpecificationProducts()
        {
            // Data lists position 2 before position 1, and the codes sit in GoodsGroupInformation
            // while the positions sit under GoodsAutomobile.
            var products = SpecificationProductsOf(
                Load(BuildAutomobileElCopy(new[] { 2, 1 }, "MARK-001", "MARK-002")), 1);

            Assert.AreEqual("MARK-001", products.Single(p => p.SpecificationProductNumber == 1).MarkingCode);
            Assert.AreEqual("MARK-002", products.Single(p => p.SpecificationProductNumber == 2).MarkingCode);
        }

        [TestMethod]
        public void SbuhLoader_DealsMarkingCodesOneToOne_OverSpecificationProductsOfSingleCollapsedRow()
        {
            // 75 позиций в одной строке и 75 кодов
            var codes = Codes(75);
            // One row describes all 75 positions and carries all 75 codes, so the pairing is code
            // k to position k within that single row.
            var document = Load(BuildElCopy(new[]
            {
                new[] { Row.Of(Enumerable.Range(1, 75).ToArray(), codes) },
            }));

            var products = MarkingCodesOf(document, 1);

            Assert.AreEqual(75, products.Count);
            CollectionAssert.AreEqual(codes, products);
        }

        [TestMethod]
        public void SbuhLoader_DealsMarkingCodesOneToOne_OverSeveralRowsWithSpecificationProducts()
        {
            // 5 строк, 176 позиций и 176 кодов — все коды в первой строке
            var next = 1;
            // The sizes sum to 176. The captured counter makes numbers continue across rows: 1–39,
            // 40–53, 54–118, 119–134 and 135–176.
            var rowSizes = new[] { 39, 14, 65, 16, 42 };
            var codes = Codes(rowSizes.Sum());
            // The lambda mutates next, so the ToArray below is needed. It runs the Select exactly
            // once, in order; a second enumeration would keep advancing next and produce different
            // numbers.
            var numbersByRow = rowSizes
                .Select(count =>
                {
                    var numbers = Enumerable.Range(next, count).ToArray();
                    next += count;
                    return numbers;
                })
                .ToArray();

            // Only the first row carries codes, all 176 of them. The loader must still spread them
            // over the positions of all five rows, not just the first row's 39.
            var document = Load(BuildElCopy(new[]
            {
                new[]
                {
                    Row.Of(numbersByRow[0], codes),
                    Row.Of(numbersByRow[1]),
                    Row.Of(numbersByRow[2]),
                    Row.Of(numbersByRow[3]),
                    Row.Of(numbersByRow[4]),
                },
            }));

            var products = MarkingCodesOf(document, 1);

            Assert.AreEqual(codes.Length, products.Count);
            CollectionAssert.AreEqual(codes, products);
            // Beyond order, this confirms that no code was handed to two positions.
            Assert.AreEqual(codes.Length, products.Distinct().Count(), "Ни один код не должен повториться");
        }

        [TestMethod]
        public void SbuhLoader_DealsMarkingCodesOneToOne_WhenCodesAreSplitOverRows()
        {
            // Коды разбиты по строкам — сопоставляются с позициями по порядку
            var document = Load(BuildElCopy(new[]
            {
                new[] { Row.Of(new[] { 1, 2 }, "MARK-001", "MARK-002"), Row.Of(new[] { 3 }, "MARK-003") },
            }));

            CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002", "MARK-003" },
                MarkingCodesOf(document, 1));
        }

        [TestMethod]
        public void SbuhLoader_DealsMarkingCodes_BySpecificationProductNumber_WhenRowsReorderProducts()
        {
            // Строки заданы не в порядке позиций — сопоставление идет по номеру позиции
            var products = SpecificationProductsOf(
                Load(BuildElCopy(new[]
                {
                    new[] { Row.Of(new[] { 1, 3 }, "MARK-001", "MARK-002", "MARK-003"), Row.Of(new[] { 2 }) },
                })), 1);

            Assert.AreEqual(3, products.Count);
            Assert.AreEqual("MARK-001", products.Single(p => p.SpecificationProductNumber == 1).MarkingCode);
            Assert.AreEqual("MARK-002", products.Single(p => p.SpecificationProductNumber == 2).MarkingCode);
            Assert.AreEqual("MARK-003", products.Single(p => p.SpecificationProductNumber == 3).MarkingCode);
        }

        [TestMethod]
        public void SbuhLoader_DealsMarkingCodes_SeparatelyForEachListGoods()
        {
            // Нумерация кодов начинается заново с каждого списочного товара
            var document = Load(BuildElCopyWithListGoods(
                new[] { Row.Of(new[] { 1, 2 }, "MARK-001", "MARK-002") },
                new[] { Row.Of(new[] { 3 }, "MARK-003") }));

            // Lists come out in Key order, so lists[0] corresponds to the first Row[] argument.
            var lists = document.Products
                .Where(p => p.ProductType == VskladProductType.LIST_GOODS)
                .OrderBy(p => p.Key)
                .ToList();

            Assert.AreEqual(2, lists.Count);
            CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002" }, MarkingCodesOfChildren(document, lists[0]));
            CollectionAssert.AreEqual(new[] { "MARK-003" }, MarkingCodesOfChildren(document, lists[1]));
        }

        [TestMethod]
        public void SbuhLoader_DealsMarkingCodes_SeparatelyForEachGoods()
        {
            // Нумерация кодов начинается заново с каждого товара (его GoodsNumeric)
            var document = Load(BuildElCopy(
                new[] { Row.Of(new[] { 1, 2 }, "MARK-001", "MARK-002") },
                new[] { Row.Of(new[] { 3, 4 }, "MARK-003", "MARK-004") }));

            CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002" }, MarkingCodesOf(document, 1));
            CollectionAssert.AreEqual(new[] { "MARK-003", "MARK-004" }, MarkingCodesOf(document, 2));
        }

        [TestMethod]
        public void SbuhLoader_KeepsWholeMarkingCodeList_OnSingleSpecificationProduct()
        {
            // Одна позиция получает весь список кодов
            var codes = Codes(59);
            // With a single position, the 59 codes are joined with ", " into that position's
            // MarkingCode instead of being split.
            var products = SpecificationProductsOf(
                Load(BuildElCopy(new[] { new[] { Row.Of(new[] { 1 }, codes) } })), 1);

            Assert.AreEqual(1, products.Count);
            Assert.AreEqual(string.Join(", ", codes), products[0].MarkingCode);
        }

        [TestMethod]
        public void SbuhLoader_KeepsWholeMarkingCodeList_OnFirstProduct_WhenCountsDoNotMatch()
        {
            // Кодов 2, а позиций 3 — весь список у первой позиции, у остальных null
            var products = MarkingCodesOf(
                Load(BuildElCopy(new[]
                {
                    new[] { Row.Of(new[] { 1, 2 }, "MARK-001", "MARK-002"), Row.Of(new[] { 3 }) },
                })), 1);

            CollectionAssert.AreEqual(new[] { "MARK-001, MARK-002", null, null }, products);
        }

        [TestMethod]
        public void SbuhLoader_DoesNotKeepMarkingCodes_OnDTProduct()
        {
            // Коды размещаются по позициям, а не на ДТ-позиции
            var dt = GetDtProduct(
                Load(BuildElCopy(new[] { new[] { Row.Of(new[] { 1, 2 }, "MARK-001", "MARK-002") } })), 1);

            Assert.IsNull(dt.MarkingCode);
        }

        [TestMethod]
        public void SbuhLoader_LeavesMarkingCodeNull_WhenGoodsHasNoCodes()
        {
            // No MarkingCode elements at all leaves every position and the DT product with null,
            // not an empty string.
            var document = Load(BuildElCopy(new[]
            {
                new[] { Row.Of(new[] { 1, 2 }) },
            }));

            Assert.IsTrue(SpecificationProductsOf(document, 1).All(p => p.MarkingCode == null));
            Assert.IsNull(GetDtProduct(document, 1).MarkingCode);
        }

        [TestMethod]
        public void SbuhLoader_IgnoresBlankMarkingCodeElements()
        {
            // The whitespace-only and empty elements must be dropped before counting. Counted,
            // they would give four codes against two positions, the mismatch case that joins the
            // whole list.
            var document = Load(BuildElCopy(new[]
            {
                new[] { Row.Of(new[] { 1, 2 }, "MARK-001", "   ", "MARK-002", "") },
            }));

            CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002" }, MarkingCodesOf(document, 1));
        }

        #endregion

        #region NTIN/GTIN на позицию

        [TestMethod]
        public void SbuhLoader_ReadsNtinGtin_ForEachRowOf31_1()
        {
            // NTIN/GTIN строки переходят на каждую ее позицию:
            // первая строка покрывает позиции 1 и 2, вторая — позицию 3.
            var document = Load(BuildElCopy(new[]
            {
                new Row[]
                {
                    new Row { SpecificationProductNumbers = new[] { 1, 2 }, Ntin = "NTIN-001", Gtin = "GTIN-001" },
                    new Row { SpecificationProductNumbers = new[] { 3 }, Ntin = "NTIN-002", Gtin = "GTIN-002" },
                },
            }));

            // Positions come back in Key order: the two from the first row, then the one from the
            // second.
            var orders = SpecificationProductsOf(document, 1);
            Assert.AreEqual(3, orders.Count);
            CollectionAssert.AreEqual(new[] { "NTIN-001", "NTIN-001", "NTIN-002" },
                orders.Select(p => p.Ntin).ToArray());
            CollectionAssert.AreEqual(new[] { "GTIN-001", "GTIN-001", "GTIN-002" },
                orders.Select(p => p.Gtin).ToArray());
        }

        #endregion

        [TestMethod]
        public void SbuhLoader_ReadsNullNtinGtin_WhenElementsAbsent()
        {
            // Row.Of sets neither Ntin nor Gtin, so the builder writes no such elements and all
            // three fields must stay null.
            var position = SpecificationProductsOf(Load(BuildElCopy(new[]
            {
                new[] { Row.Of(new[] { 1 }) },
            })), 1).Single();

            Assert.IsNull(position.Ntin);
            Assert.IsNull(position.Gtin);
            Assert.IsNull(position.MarkingCode);
        }

        [TestMethod]
        public void SbuhLoader_ReadsNullNtinGtin_WhenElementsWhitespaceOnly()
        {
            // The builder writes these whitespace values as elements. The loader must turn them
            // into null, not keep the spaces.
            var position = SpecificationProductsOf(Load(BuildElCopy(new[]
            {
                new[] { new Row { SpecificationProductNumbers = new[] { 1 }, Ntin = "   ", Gtin = "  " } },
            })), 1).Single();

            Assert.IsNull(position.Ntin);
            Assert.IsNull(position.Gtin);
        }

        #region Совместимость документов со старой текстовой моделью

        /// <summary>
        /// Writes the report to a temp file named from the document ID in "N" format, with no
        /// dashes. It returns the MarkingCode text of every Product element at any depth; the
        /// string cast yields null when a Product has no MarkingCode.
        /// </summary>
        private static List<string> SaveXmlReportAndReadMarkingCodes(Document document)
        {
            var path = Path.Combine(Path.GetTempPath(), "dalretro_xmlreport_" + document.ID.ToString("N") + ".xml");
            try
            {
                XmlReport.SaveReport(document, path);
                // ToList materializes the codes before the finally block deletes the file.
                return XDocument.Load(path)
                    .Descendants("Product")
                    .Select(p => (string)p.Element("MarkingCode"))
                    .ToList();
            }
            finally
            {
                // Deletion runs even when SaveReport or XDocument.Load throws, so a failed run
                // leaves no temp file.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        [TestMethod]
        public void XmlReport_WritesOwnMarkingCodeOfEachSpecificationProduct()
        {
            // The DT product carries the joined list, and each specification product carries its
            // own single code. The expected result has exactly two entries, the specification
            // products' own codes.
            var document = new Document { ID = _testDocId, DocumentType = 1, GtdRegistryNumber2 = new DateTime(2024, 1, 1) };
            var goods = new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.DTProduct, Key = 1, DTProductNumber = 1,
                MarkingCode = "MARK-001, MARK-002"
            };
            document.Products.Add(goods);
            document.Products.Add(new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.SpecificationProduct, Key = 2,
                ParentKey = 1, DTProductNumber = 1, MarkingCode = "MARK-001"
            });
            document.Products.Add(new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.SpecificationProduct, Key = 3,
                ParentKey = 1, DTProductNumber = 1, MarkingCode = "MARK-002"
            });
            // Same temp-file pattern as SaveXmlReportAndReadMarkingCodes, inlined here.
            var path = Path.Combine(Path.GetTempPath(), "dalretro_xmlreport_" + _testDocId.ToString("N") + ".xml");
            try
            {
                XmlReport.SaveReport(document, path);
                var codes = XDocument.Load(path)
                    .Descendants("Product")
                    .Select(p => (string)p.Element("MarkingCode"))
                    .ToList();
                CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002" }, codes);
            }
            finally
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        [TestMethod]
        public void XmlReport_DealsLegacyMarkingCodeListStoredOnDtProduct()
        {
            // Загруженный прежней версией документ несет общий список на ДТ-позиции —
            // отчет раскладывает его по позициям товара в порядке их номеров
            var document = new Document { ID = _testDocId, DocumentType = 1, GtdRegistryNumber2 = new DateTime(2024, 1, 1) };
            // Only the DT product carries codes, as one joined list, and the two positions have
            // none. The keys run opposite to the position numbers: key 2 is number 2 and key 3 is
            // number 1.
            document.Products.Add(new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.DTProduct, Key = 1, DTProductNumber = 1,
                MarkingCode = "MARK-001, MARK-002"
            });
            document.Products.Add(new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.SpecificationProduct, Key = 2,
                ParentKey = 1, DTProductNumber = 1, SpecificationProductNumber = 2
            });
            document.Products.Add(new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.SpecificationProduct, Key = 3,
                ParentKey = 1, DTProductNumber = 1, SpecificationProductNumber = 1
            });

            // The report must split the joined list so each Product gets one code.
            CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002" }, SaveXmlReportAndReadMarkingCodes(document));
            // The in-memory DT product must still hold the joined list after the report is
            // written.
            Assert.AreEqual("MARK-001, MARK-002",
                document.Products.Single(a => a.ProductType == VskladProductType.DTProduct).MarkingCode,
                "Формирование отчета не должно изменять открытый документ");
        }

        [TestMethod]
        public void XmlReport_DealsLegacyMarkingCodeListDuplicatedOnSpecificationProducts()
        {
            // По прежнему правилу загрузки список ДТ-позиции повторялся без разбора на каждой из позиций товара
            var document = new Document { ID = _testDocId, DocumentType = 1, GtdRegistryNumber2 = new DateTime(2024, 1, 1) };
            // Both positions carry the same joined list and the DT product carries none. The
            // report must still emit one distinct code per Product.
            document.Products.Add(new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.DTProduct, Key = 1, DTProductNumber = 1
            });
            document.Products.Add(new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.SpecificationProduct, Key = 2,
                ParentKey = 1, DTProductNumber = 1, SpecificationProductNumber = 1,
                MarkingCode = "MARK-001, MARK-002"
            });
            document.Products.Add(new Product
            {
                ID = Guid.NewGuid(), DocumentID = _testDocId,
                ProductType = VskladProductType.SpecificationProduct, Key = 3,
                ParentKey = 1, DTProductNumber = 1, SpecificationProductNumber = 2,
                MarkingCode = "MARK-001, MARK-002"
            });

            CollectionAssert.AreEqual(new[] { "MARK-001", "MARK-002" }, SaveXmlReportAndReadMarkingCodes(document));
            // Both positions must keep the joined string, confirming the report worked on its own
            // copy of the values.
            Assert.IsTrue(document.Products.Where(a => a.ProductType == VskladProductType.SpecificationProduct)
                .All(a => a.MarkingCode == "MARK-001, MARK-002"),
                "Формирование отчета не должно изменять открытый документ");
        }

        #endregion

        #region Оформление ставок 31.1/31.14 по точной схеме

        /// <summary>
        /// ELCopy с расчетом платежа на каждый товар: PaymentCode, PaymentModeCode, PaymentAmount, Rate,
        /// RateTypeCode и, если заданы, Rate2 и RateCurrencyCode.
        /// </summary>
        private static XDocument BuildElCopyWithSpecificRates(
            params (int goodsNumber, decimal rate, decimal? rate2, string rateCurrencyCode)[] rows)
        {
            // Each tuple becomes one goods with a payment calculation. The rate is written in
            // invariant culture (6m as "6", 23592m as "23592"). Rate2 is added only when it has a
            // value, and RateCurrencyCode only when it is not null or whitespace.
            object[] goodsXml = rows
                .Select(row =>
                {
                    var rates = new XElement(NsMain + "ESADout_CUCustomsPaymentCalculation",
                        new XElement(NsCatESAD + "PaymentCode", "ВВ"),
                        new XElement(NsCatESAD + "PaymentModeCode", "1010"),
                        new XElement(NsCatESAD + "PaymentAmount", "100"),
                        new XElement(NsCatESAD + "Rate", row.rate.ToString(CultureInfo.InvariantCulture)),
                        new XElement(NsCatESAD + "RateTypeCode", "S"));
                    if (row.rate2.HasValue)
                    {
                        rates.Add(new XElement(NsCatESAD + "Rate2",
                            row.rate2.Value.ToString(CultureInfo.InvariantCulture)));
                    }
                    if (!string.IsNullOrWhiteSpace(row.rateCurrencyCode))
                    {
                        rates.Add(new XElement(NsCatESAD + "RateCurrencyCode", row.rateCurrencyCode));
                    }
                    // The goods has one GoodsGroupDescription with quantity 1 and no
                    // SpecificationData, which the helper below relies on to find a single
                    // position.
                    return (object)new XElement(NsMain + "ESADout_CUGoods",
                        new XElement(NsCatESAD + "GoodsNumeric", row.goodsNumber.ToString(CultureInfo.InvariantCulture)),
                        rates,
                        new XElement(NsCatESAD + "GoodsGroupDescription",
                            new XElement(NsCatESAD + "GoodsDescription", "goods " + row.goodsNumber),
                            new XElement(NsCatESAD + "GoodsGroupInformation",
                                new XElement(NsCatESAD + "GoodsGroupQuantity",
                                    new XElement(NsCatRu + "GoodsQuantity", "1"),
                                    new XElement(NsCatRu + "MeasureUnitQualifierName", "ШТ"),
                                    new XElement(NsCatRu + "MeasureUnitQualifierCode", "796")))));
                })
                .ToArray();
            // Unlike the other builders, this root also carries an ExecutionDate element before
            // the shipment.
            return new XDocument(
                new XElement("ESADout_CU",
                    new XAttribute(XNamespace.Xmlns + "catESAD_cu", NsCatESAD.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "cat_ru", NsCatRu.NamespaceName),
                    new XElement(NsMain + "ExecutionDate", "2026-01-01"),
                    new XElement(NsMain + "ESADout_CUGoodsShipment", goodsXml)));
        }

        /// <summary>
        /// Single throws unless the DT product is unique and has exactly one specification product
        /// under it.
        /// </summary>
        private static (Product dt, Product spec) GetDtAndSpecProductsByDtNumber(Document document, int dtProductNumber)
        {
            var dt = document.Products.Single(p =>
                p.ProductType == VskladProductType.DTProduct && p.DTProductNumber == dtProductNumber);
            var spec = document.Products.Single(p =>
                p.ProductType == VskladProductType.SpecificationProduct && p.ParentKey == dt.Key);
            return (dt, spec);
        }

        [TestMethod]
        public void SbuhLoader_FormatsSpecificRate_AsMrpOrTenge_ForDtAndSpecificationProducts()
        {
            // The three cases are: rate 6 without currency, rate 23592 with KZT, and rate 23592
            // without currency.
            var document = Load(BuildElCopyWithSpecificRates(
                (1, 6m, null, null),
                (2, 23592m, null, "KZT"),
                (3, 23592m, null, null)));

            var first = GetDtAndSpecProductsByDtNumber(document, 1);
            // Rate 6 with no currency is written as "6 МРП".
            Assert.AreEqual("6 МРП", first.dt.RateSbor);
            Assert.AreEqual("6 МРП", first.spec.RateSbor);

            var second = GetDtAndSpecProductsByDtNumber(document, 2);
            // With currency KZT the rate is written as "23592 ТЕНГЕ".
            Assert.AreEqual("23592 ТЕНГЕ", second.dt.RateSbor);
            Assert.AreEqual("23592 ТЕНГЕ", second.spec.RateSbor);

            var third = GetDtAndSpecProductsByDtNumber(document, 3);
            // Without a currency the large rate still comes out as "23592 ТЕНГЕ", so a missing
            // currency code alone does not select the МРП form.
            Assert.AreEqual("23592 ТЕНГЕ", third.dt.RateSbor);
            Assert.AreEqual("23592 ТЕНГЕ", third.spec.RateSbor);
        }

        #endregion

        #region Сохранение в БД и выборка (документ Invoice.Documents / Invoice.Products)

        [TestMethod]
        public void VskladDataContext_SaveLoad_PreservesNtinGtinMarkingCode()
        {
            // The document is saved under _testDocId and read back through LoadDocument. Cleanup
            // removes both rows afterwards.
            var document = new Document
            {
                ID = _testDocId,
                GtdRegistryNumber2 = new DateTime(2024, 1, 1),
                Products =
                {
                    new Product
                    {
                        ID = Guid.NewGuid(), DocumentID = _testDocId, ProductType = VskladProductType.SpecificationProduct, Key = 1,
                        Ntin = "NTIN-SAVE-001", Gtin = "GTIN-SAVE-001", MarkingCode = "MARK-SAVE-001"
                    }
                }
            };

            // Save and load go through the database, not an in-memory copy, so the three columns
            // must survive storage.
            VskladDataContext.SaveDocument(document, "TEST_BIN", null);
            var position = VskladDataContext.LoadDocument(_testDocId).Products.Single();

            Assert.AreEqual("NTIN-SAVE-001", position.Ntin);
            Assert.AreEqual("GTIN-SAVE-001", position.Gtin);
            Assert.AreEqual("MARK-SAVE-001", position.MarkingCode);
        }

        [TestMethod]
        public void VskladDataContext_SaveLoad_PreservesLongMarkingCodesList()
        {
            // Seventy-five generated codes joined with ", " exceed 200 characters. The assertion
            // makes sure the round trip is tested with a string at least that long.
            var codes = string.Join(", ", Codes(75));
            Assert.IsTrue(codes.Length > 200);
            var document = new Document
            {
                ID = _testDocId,
                GtdRegistryNumber2 = new DateTime(2024, 1, 1),
                Products =
                {
                    new Product
                    {
                        ID = Guid.NewGuid(), DocumentID = _testDocId,
                        ProductType = VskladProductType.SpecificationProduct, Key = 1, MarkingCode = codes
                    }
                }
            };

            VskladDataContext.SaveDocument(document, "TEST_BIN", null);
            var loaded = VskladDataContext.LoadDocument(_testDocId);

            // The whole joined string must come back exactly, with no truncation.
            Assert.AreEqual(codes, loaded.Products.Single().MarkingCode);
        }

        [TestMethod]
        public void VskladDataContext_SaveLoad_PreservesNullMarkingCodes()
        {
            // Nulls must come back as null, not as empty strings, after storage.
            var document = new Document
            {
                ID = _testDocId,
                GtdRegistryNumber2 = new DateTime(2024, 1, 1),
                Products =
                {
                    new Product
                    {
                        ID = Guid.NewGuid(), DocumentID = _testDocId, ProductType = VskladProductType.SpecificationProduct,
                        Key = 1, Ntin = null, Gtin = null, MarkingCode = null
                    }
                }
            };

            VskladDataContext.SaveDocument(document, "TEST_BIN", null);
            var position = VskladDataContext.LoadDocument(_testDocId).Products.Single();

            Assert.IsNull(position.Ntin);
            Assert.IsNull(position.Gtin);
            Assert.IsNull(position.MarkingCode);
        }

        #endregion

        /// <summary>
        /// One GoodsGroupDescription row of the generated XML. When SpecificationProductNumbers is
        /// null, the row gets no SpecificationData instruction. Codes defaults to an empty array,
        /// so a Row built with an initializer adds no MarkingCode elements.
        /// </summary>
        private sealed class Row
        {
            public int[] SpecificationProductNumbers;
            public string Ntin;
            public string Gtin;
            public string[] Codes = new string[0];

            /// <summary>
            /// Becomes GoodsQuantity in the XML: the number of listed positions, or 1 when the row
            /// has no SpecificationData.
            /// </summary>
            public int ProductCount
            {
                get
                {
                    if (SpecificationProductNumbers != null)
                    {
                        return SpecificationProductNumbers.Length;
                    }
                    return 1;
                }
            }

            /// <summary>
            /// A row with explicit position numbers and optional codes; NTIN and GTIN stay null.
            /// </summary>
            public static Row Of(int[] specificationProductNumbers, params string[] codes)
            {
                return new Row { SpecificationProductNumbers = specificationProductNumbers, Codes = codes };
            }

            /// <summary>
            /// A row with no SpecificationData that the tests treat as one position, optionally
            /// carrying codes.
            /// </summary>
            public static Row Plain(params string[] codes)
            {
                return new Row { Codes = codes };
            }
        }
    }
}
