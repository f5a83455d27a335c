/*
 * Builds an electronic copy of a customs declaration as an XML document and saves it to a file
 * after checking the licence date. Each product in the passed list becomes one goods element,
 * numbered in list order. A virtual product's members are looked up in the document header by
 * parent key; each member adds a group description, containers, presented documents and marking
 * items, and only the first member with car data adds a car block. Element turns values into
 * invariant text and returns null for null or empty text, which LINQ to XML ignores, so empty
 * fields leave no element. Before saving, characters not allowed in XML are stripped from leaf
 * elements and logged with their path and goods or product number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Info;
using DALRETRO.Infrastructure.Logger;

namespace DALRETRO.AppServices.Grouping
{
    /// <summary>
    /// Электронная копия ДТ в формате ESADout_CU 5.0.7: товар ДТ на каждый товар верхнего уровня
    /// (виртуальный товар группы или несгруппированный товар), товары группы - в сведениях о товаре
    /// (GoodsGroupDescription), с данными спецификации в инструкции SpecificationData
    /// </summary>
    public static class ElCopyBuilder
    {
        /// <summary>
        /// Main namespace of the root and goods elements; the two below are declared on the root
        /// under the prefixes cat_ru and catESAD_cu.
        /// </summary>
        internal static readonly XNamespace NsMain = "urn:customs.ru:Information:CustomsDocuments:ESADout_CU:5.0.7";
        internal static readonly XNamespace NsCatRu = "urn:customs.ru:CommonAggregateTypes:5.0.7";
        internal static readonly XNamespace NsCatESAD = "urn:customs.ru:CUESADCommonAggregateTypesCust:5.0.7";

        /// <summary>
        /// Сохранить электронную копию в файл. Выгрузка требует действующей лицензии.
        /// </summary>
        /// <param name="formatDT">Документ</param>
        /// <param name="fileName">Файл</param>
        /// <param name="voidedResolution">Решение о документах, утративших силу</param>
        /// <param name="products">Товары верхнего уровня, по порядку товаров ДТ</param>
        /// <param name="fsExpense">Расход свободного склада, к которому относится ДТ (может не быть)</param>
        public static void Build(FormatDt formatDT, string fileName, IVoidedDocumentsResolution voidedResolution, List<Product> products, FSExpense fsExpense)
        {
            // Checked before anything is built, so an expired licence writes no file at all.
            CheckLicense();
            var document = BuildDocument(formatDT, voidedResolution, products, fsExpense);
            // Cleans the finished tree after every value has been set, so nothing added later
            // escapes the check; processing instructions are not elements and are cleaned
            // separately when built.
            CleanInvalidXmlChars(document.Root);
            document.Save(fileName);
        }

        internal static void CheckLicense()
        {
            // Compares dates only: with StopDate equal to today the export is already refused, so
            // the last allowed day is the day before StopDate.
            if (LicContext.LicenseData.StopDate.Date <= DateTime.Today)
                throw new Exception("Срок действия лицензии истек. Выгрузка электронной копии недоступна.");
        }

        private static XDocument BuildDocument(FormatDt formatDT, IVoidedDocumentsResolution voidedResolution, List<Product> products, FSExpense fsExpense)
        {
            // Totals come from the passed list only, not from the header's members:
            // TotalGoodsNumber is its count and TotalCustCost the sum of the values that are set,
            // omitted when none are.
            var shipment = new XElement(NsMain + "ESADout_CUGoodsShipment",
                Element(NsCatESAD + "TotalGoodsNumber", products.Count),
                Element(NsCatESAD + "TotalCustCost", Sum(products, p => p.CustomsCost)));

            // Goods numbers run 1, 2, 3 in list order; the pre-increment makes the first one 1.
            int goodsNumeric = 0;
            foreach (var product in products)
                shipment.Add(BuildGoods(formatDT, voidedResolution, product, ++goodsNumeric));

            // DocumentID is the document's Guid in upper case; CustomsProcedure is omitted when
            // the document has no regime or its code is empty.
            var root = new XElement(NsMain + "ESADout_CU",
                new XAttribute(XNamespace.Xmlns + "cat_ru", NsCatRu.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "catESAD_cu", NsCatESAD.NamespaceName),
                new XElement(NsCatRu + "DocumentID", formatDT.ID.ToString().ToUpperInvariant()),
                Element(NsMain + "CustomsProcedure", formatDT.GtdRegime?.DirectCode),
                shipment);
            return new XDocument(new XDeclaration("1.0", "utf-8", null), root);
        }

        /// <summary>
        /// A virtual product without a KeyId stands alone, as an ordinary product does; group
        /// members are taken in OrderView order, and virtual rows are never members.
        /// </summary>
        private static XElement BuildGoods(FormatDt formatDT, IVoidedDocumentsResolution voidedResolution, Product product, int goodsNumeric)
        {
            // Товары группы - товары с ParentKeyId = KeyId виртуального товара; у одиночного товара - он сам
            var members = product.IsVirtual && product.KeyId.HasValue
                ? formatDT.DocHeader.Products.Where(p => !p.IsVirtual && p.ParentKeyId == product.KeyId).OrderBy(p => p.OrderView).ToList()
                : new List<Product> { product };

            // The description falls back to the first member with a non-empty name when the
            // product's own name is empty; weights, costs and codes are taken from the product
            // itself, not summed from its members.
            var goods = new XElement(NsMain + "ESADout_CUGoods",
                Element(NsCatESAD + "GoodsNumeric", goodsNumeric),
                Element(NsCatESAD + "GoodsDescription", string.IsNullOrEmpty(product.Name) ? members.Select(m => m.Name).FirstOrDefault(n => !string.IsNullOrEmpty(n)) : product.Name),
                Element(NsCatESAD + "GrossWeightQuantity", product.Brutto),
                Element(NsCatESAD + "NetWeightQuantity", product.Netto),
                Element(NsCatESAD + "InvoicedCost", product.InvoiceCost),
                Element(NsCatESAD + "CustomsCost", product.CustomsCost),
                Element(NsCatESAD + "GoodsTNVEDCode", product.TnvedCode),
                Element(NsCatESAD + "AdditionalTNVEDCode", product.DopCode),
                Element(NsCatESAD + "OriginCountryCode", product.Country?.Code),
                Element(NsCatESAD + "OriginCountryName", product.Country?.Name));

            // Quantity in the supplementary unit is written only when both a quantity and a unit
            // are present; an empty unit name or code just drops that child.
            if (product.QtyTransp.HasValue && product.Unit != null)
                goods.Add(new XElement(NsCatESAD + "SupplementaryGoodsQuantity",
                    Element(NsCatRu + "GoodsQuantity", product.QtyTransp),
                    Element(NsCatRu + "MeasureUnitQualifierName", product.Unit.Name),
                    Element(NsCatRu + "MeasureUnitQualifierCode", product.Unit.Code)));

            if (!string.IsNullOrEmpty(product.RegNoOIS))
                goods.Add(new XElement(NsCatESAD + "IPObjectRegistryNum", Element(NsCatESAD + "IPORegistryNumber", product.RegNoOIS)));

            // Members are numbered from 1 within each goods, and that number goes into both the
            // group description and its SpecificationData.
            int productNumber = 0;
            foreach (var member in members)
                goods.Add(BuildGroupDescription(member, ++productNumber));

            // Only one car block per goods: the first member, in member order, that has a VIN or a
            // car model.
            var automobile = members.FirstOrDefault(m => !string.IsNullOrEmpty(m.VinCode) || !string.IsNullOrEmpty(m.ModelAutomobile));
            if (automobile != null)
                goods.Add(BuildAutomobile(automobile));

            // Each member with containers gets its own container block; members without containers
            // add nothing.
            foreach (var member in members.Where(m => m.Containers.Count > 0))
                goods.Add(BuildContainer(member));

            AddPresentedDocuments(goods, members, voidedResolution, formatDT);

            // Marking items are tied to goods through the members' KeyId, so a member without a
            // KeyId contributes no marking; marking elements are written outside any namespace.
            var markingKeys = members.Where(m => m.KeyId.HasValue).Select(m => m.KeyId.Value).ToList();
            var markingItems = formatDT.MarkingItems.Where(m => markingKeys.Contains(m.ProductKeyId)).ToList();
            if (markingItems.Count > 0)
                goods.Add(new XElement("Marking", markingItems.Select(m => new XElement("Item",
                    Element("ExportGraph", m.ExportGraph),
                    Element("ProductNumber", m.ProductNumber),
                    Element("MarkingCode", m.MarkingCode)))));
            return goods;
        }

        private static XElement BuildGroupDescription(Product product, int productNumber)
        {
            var information = new XElement(NsCatESAD + "GoodsGroupInformation",
                Element(NsCatESAD + "Manufacturer", product.Manufacturer),
                Element(NsCatESAD + "TradeMark", product.Trademark),
                Element(NsCatESAD + "GoodsMark", product.Brand),
                Element(NsCatESAD + "GoodsModel", product.Model),
                Element(NsCatESAD + "GoodsMarking", product.ArticleDT),
                Element(NsCatESAD + "GoodsStandard", product.Gost),
                Element(NsCatESAD + "GoodsSort", product.Grade),
                Element(NsCatESAD + "SerialNumber", product.SerialNum));

            if (product.QtyTransp.HasValue && product.Unit != null)
                information.Add(new XElement(NsCatESAD + "GoodsGroupQuantity",
                    Element(NsCatRu + "GoodsQuantity", product.QtyTransp),
                    Element(NsCatRu + "MeasureUnitQualifierName", product.Unit.Name),
                    Element(NsCatRu + "MeasureUnitQualifierCode", product.Unit.Code)));

            // Specification data is a small Data/Product tree stored as the text of a processing
            // instruction, so it is cleaned here: the later cleaning of the document visits only
            // elements and would not reach it. Cleaning it while it is still a tree also lets
            // GetContext report the sibling ProductNumber, e.g. "ProductNumber=2".
            var data = new XElement("Data", new XElement("Product",
                Element("ID", product.ID.ToString()),
                Element("Identifier", product.Article),
                Element("ProductNumber", productNumber),
                Element("GoodsQuantity", product.QtyTransp)));
            CleanInvalidXmlChars(data);
            information.Add(new XProcessingInstruction("SpecificationData", data.ToString(SaveOptions.DisableFormatting)));

            // Gtin and Ntin follow the processing instruction and are left out when empty.
            if (!string.IsNullOrEmpty(product.Gtin))
                information.Add(Element(NsCatESAD + "Gtin", product.Gtin));
            if (!string.IsNullOrEmpty(product.Ntin))
                information.Add(Element(NsCatESAD + "Ntin", product.Ntin));

            // The group description uses GoodyName when it is set, otherwise Name.
            return new XElement(NsCatESAD + "GoodsGroupDescription",
                Element(NsCatESAD + "GoodsDescription", string.IsNullOrEmpty(product.GoodyName) ? product.Name : product.GoodyName),
                information);
        }

        private static XElement BuildAutomobile(Product product)
        {
            // The year of construction is written as a full date in yyyy-MM-dd form; every other
            // field is omitted when null or empty.
            return new XElement(NsMain + "GoodsAutomobile",
                Element(NsCatRu + "Mark", product.Brand),
                Element(NsCatRu + "Model", product.ModelAutomobile),
                Element(NsCatRu + "OfftakeYear", product.YearOfConstruct?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                Element(NsCatRu + "EngineVolumeQuanity", product.EngineVolume),
                Element(NsCatRu + "VINID", product.VinCode),
                Element(NsCatRu + "BodyID", product.BodyNumber),
                Element(NsCatRu + "EngineID", product.EngineNumber),
                Element(NsCatRu + "ChassisID", product.ChassisNumber),
                Element(NsCatRu + "Cost", product.CarCost),
                Element(NsCatRu + "EnginePowerQuantity", product.EnergyValue),
                Element(NsCatRu + "EnginePowerUnit", product.EnergyEdIzm),
                Element(NsCatRu + "MileageQuantity", product.Mileage),
                Element(NsCatRu + "IdentityCardNumber", product.CarIdNumber));
        }

        /// <summary>
        /// Упаковка: группа на товар, номер контейнера на каждый номер; код размера делится на
        /// код длины и код высоты/ширины, признак "часть" - FullIndicator 2
        /// </summary>
        private static XElement BuildContainer(Product product)
        {
            // ContainerQuantity is the number of container entries of this product; for example, 3
            // containers give 3 and three ContainerNumber children.
            return new XElement(NsMain + "ESADContainer",
                Element(NsCatESAD + "ContainerQuantity", product.Containers.Count),
                product.Containers.Select(c => new XElement(NsCatESAD + "ContainerNumber",
                    Element(NsCatESAD + "ContainerIdentificaror", c.Number),
                    Element(NsCatESAD + "ContainerTypeCode", c.TypeCode),
                    Element(NsCatESAD + "ContainerLengthCode", c.LengthCode),
                    Element(NsCatESAD + "ContainerHeigthWidthCode", c.HeightWidthCode),
                    Element(NsCatESAD + "FullIndicator", c.FullIndicatorCode))));
        }

        /// <summary>
        /// Документы товаров (графа 44); утратившие силу на дату ДТ - только с согласия
        /// </summary>
        private static void AddPresentedDocuments(XElement goods, List<Product> members, IVoidedDocumentsResolution voidedResolution, FormatDt formatDT)
        {
            // Validity is judged against the document's EventDate with the time dropped.
            var date = formatDT.DocHeader.EventDate.Date;
            // Keys of documents already written for this goods, shared across all members, so a
            // document cited by several group members appears once.
            var added = new HashSet<string>();
            foreach (var member in members)
            {
                // Reads the ten numbered document slots of a product by property name through
                // reflection: Doc1, DocumentNumber1, DocumentDate1 and DocumentStopDate1, up to
                // slot 10.
                for (int i = 1; i <= 10; i++)
                {
                    var code = (DocumentCode)typeof(Product).GetProperty("Doc" + i).GetValue(member);
                    var number = (string)typeof(Product).GetProperty("DocumentNumber" + i).GetValue(member);
                    var docDate = (DateTime?)typeof(Product).GetProperty("DocumentDate" + i).GetValue(member);
                    var stopDate = (DateTime?)typeof(Product).GetProperty("DocumentStopDate" + i).GetValue(member);
                    // A slot with neither a code nor a number is empty; a slot with only one of
                    // the two is still written.
                    if (code == null && string.IsNullOrEmpty(number))
                        continue;
                    // A document whose stop date is strictly before the DT date counts as voided
                    // and is kept only when the resolution allows it. A stop date equal to the DT
                    // date still counts as valid, and with no resolution voided documents are
                    // dropped.
                    if (stopDate.HasValue && stopDate.Value.Date < date && (voidedResolution == null || !voidedResolution.AllowAddVoidedDocuments()))
                        continue;
                    // The key is code, number and date joined by "|"; for example, the same number
                    // with two different dates gives two entries.
                    if (!added.Add(code?.Code + "|" + number + "|" + docDate))
                        continue;
                    goods.Add(new XElement(NsMain + "ESADout_CUPresentedDocument",
                        Element(NsCatRu + "PrDocumentNumber", number),
                        Element(NsCatRu + "PrDocumentDate", docDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                        Element(NsCatESAD + "PresentedDocumentModeCode", code?.Code)));
                }
            }
        }

        /// <summary>
        /// Удалить символы, недопустимые в XML, из текста элементов; каждое удаление пишется в журнал
        /// с путем элемента и номером товара (номером позиции для кодов маркировки)
        /// </summary>
        internal static void CleanInvalidXmlChars(XElement root)
        {
            // Only leaf elements are checked, since a parent's Value is the joined text of its
            // children; the list is built first because values are replaced during the loop.
            foreach (var element in root.DescendantsAndSelf().Where(e => !e.HasElements).ToList())
            {
                var value = element.Value;
                // Each offending character is listed once and logged in hex; for example, a
                // vertical tab and a NUL give "0x0B, 0x00".
                var removed = value.Where(c => !XmlConvert.IsXmlChar(c)).Distinct().ToList();
                if (removed.Count == 0)
                    continue;
                // Keeps every allowed character in its original order; an element left with no
                // text after cleaning stays in the tree.
                var clean = new string(value.Where(XmlConvert.IsXmlChar).ToArray());
                element.Value = clean;
                FileLogger.GetLogger().LogText(string.Format("Удален недопустимый символ {0}; элемент {1}; {2}; значение после очистки: {3}",
                    string.Join(", ", removed.Select(c => "0x" + ((int)c).ToString("X2", CultureInfo.InvariantCulture))),
                    GetPath(element), GetContext(element), clean));
            }
        }

        private static string GetPath(XElement element)
        {
            // Local names from the root down, e.g.
            // ESADout_CU/ESADout_CUGoodsShipment/ESADout_CUGoods/GoodsDescription, with namespaces
            // dropped.
            return string.Join("/", element.AncestorsAndSelf().Reverse().Select(e => e.Name.LocalName));
        }

        private static string GetContext(XElement element)
        {
            // Elements inside specification data or marking items have a ProductNumber sibling and
            // are reported by it; any other element is reported by the number of the goods
            // containing it, or with empty context outside any goods.
            var productNumber = element.Parent?.Element("ProductNumber");
            if (productNumber != null)
                return "ProductNumber=" + productNumber.Value;
            var goods = element.AncestorsAndSelf(NsMain + "ESADout_CUGoods").FirstOrDefault();
            var numeric = goods?.Element(NsCatESAD + "GoodsNumeric");
            return numeric != null ? "GoodsNumeric=" + numeric.Value : string.Empty;
        }

        private static decimal? Sum(IEnumerable<Product> products, Func<Product, decimal?> value)
        {
            // Null values are skipped; when none remains the result is null, which Element turns
            // into no element rather than a 0.
            var values = products.Select(value).Where(v => v.HasValue).ToList();
            return values.Count > 0 ? values.Sum() : null;
        }

        /// <summary>
        /// Элемент со значением; пустое значение - элемента нет
        /// </summary>
        internal static XElement Element(XName name, object value)
        {
            string text;
            switch (value)
            {
                case null:
                    return null;
                // Decimals get at most six decimals and no trailing zeros: 12.500 becomes "12.5",
                // 7 stays "7" and 0.0000004 becomes "0".
                case decimal d:
                    text = d.ToString("0.######", CultureInfo.InvariantCulture);
                    break;
                // Integers, Guids and other formattable values use the invariant culture, so the
                // output never depends on the machine's regional settings.
                case IFormattable f:
                    text = f.ToString(null, CultureInfo.InvariantCulture);
                    break;
                default:
                    text = value.ToString();
                    break;
            }
            // Returning null for empty text keeps empty fields out of the file, because LINQ to
            // XML skips null content.
            return string.IsNullOrEmpty(text) ? null : new XElement(name, text);
        }
    }
}
