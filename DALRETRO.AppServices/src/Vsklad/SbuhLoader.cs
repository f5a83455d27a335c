/*
 * Reads an ESADout_CU declaration into a warehouse Document through a private Loader, which keeps
 * the running product Key and the current goods number for one load. Load fills the header from
 * VskladContext.GetDTInfo and from root elements. LoadGoods then turns each goods item into a
 * DTProduct with its name, quantities, presented documents and payments, and LoadPositions adds
 * its child positions and deals out the marking codes. Values that cannot be parsed go through
 * Fail, which throws or records them. TransformFSMultipleRatesToSingleRate is a separate pass that
 * merges repeated payment calculations in the XML itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Loads an electronic copy of a declaration (ESADout_CU: the accountant report, the electronic
    /// copy of a DT, or a Keden or XD3 file converted to that layout) into a warehouse document:
    /// one product per goods item of the declaration and, under it, one position per
    /// specification product or per group of graph 31, with the marking codes dealt one to a
    /// position.
    /// </summary>
    public static class SbuhLoader
    {
        /// <summary>
        /// Elements are looked up only under these 5.0.7 namespaces; an element under any other
        /// namespace is not found, and its value stays unset.
        /// </summary>
        internal static readonly XNamespace NsMain = "urn:customs.ru:Information:CustomsDocuments:ESADout_CU:5.0.7";
        internal static readonly XNamespace NsCatRu = "urn:customs.ru:CommonAggregateTypes:5.0.7";
        internal static readonly XNamespace NsCatESAD = "urn:customs.ru:CUESADCommonAggregateTypesCust:5.0.7";

        /// <summary>
        /// Forwards to the full overload with sipLoad false, a full description taken as present
        /// and no import result, so the first unreadable value throws FormatException.
        /// </summary>
        public static Document LoadDTElCopy(XDocument xdoc, bool addVINInDescription, bool AddArticleToDescription,
            bool Add_FullDescriptionCom_ToDescription, bool Add_CommercialName_ToDescription,
            bool not_AddModelName_ToDescription, string separator_CommercialName_Name, decimal RateNDS)
        {
            return LoadDTElCopy(xdoc, addVINInDescription, AddArticleToDescription, Add_FullDescriptionCom_ToDescription,
                Add_CommercialName_ToDescription, not_AddModelName_ToDescription, separator_CommercialName_Name, RateNDS,
                false, true, null);
        }

        /// <summary>
        /// Forwards by position: byAll, isAnnul, isAmendment, isAnnulOrAmendmant and isDtOut fill
        /// the five description settings in that order, decimalSeparator becomes the separator and
        /// tnvedPrecision the VAT rate. A full description is taken as present, and with no import
        /// result an unreadable value throws.
        /// </summary>
        public static Document LoadDTElCopy(XDocument xdoc, bool byAll, bool isAnnul, bool isAmendment,
            bool isAnnulOrAmendmant, bool isDtOut, string decimalSeparator, decimal tnvedPrecision, bool sipLoad)
        {
            return LoadDTElCopy(xdoc, byAll, isAnnul, isAmendment, isAnnulOrAmendmant, isDtOut, decimalSeparator,
                tnvedPrecision, sipLoad, true, null);
        }

        /// <summary>
        /// Loads the document. With an import result a value that cannot be read is written to it
        /// and the load goes on; without one it throws <see cref="FormatException"/>.
        /// </summary>
        /// <param name="sipLoad">Accepted from the callers; the load is the same either way.</param>
        /// <param name="hasFullDescription">False when the file carries no full description of a
        /// vehicle, so the setting that adds it is not applied.</param>
        public static Document LoadDTElCopy(XDocument xdoc, bool addVINInDescription, bool AddArticleToDescription,
            bool Add_FullDescriptionCom_ToDescription, bool Add_CommercialName_ToDescription,
            bool not_AddModelName_ToDescription, string separator_CommercialName_Name, decimal RateNDS,
            bool sipLoad, bool hasFullDescription, FileImportResult importResult)
        {
            // A null document, or one without a root element, is rejected before any loader state
            // is built.
            if (xdoc == null || xdoc.Root == null)
            {
                throw new ArgumentNullException(nameof(xdoc));
            }

            // A new Loader per call keeps key and goodsNumber from carrying over between loads.
            // The full description is added only when both the setting and hasFullDescription are
            // true, and a null separator becomes one space.
            var loader = new Loader
            {
                AddVin = addVINInDescription,
                AddArticle = AddArticleToDescription,
                AddFullDescription = Add_FullDescriptionCom_ToDescription && hasFullDescription,
                AddCommercialName = Add_CommercialName_ToDescription,
                NotAddModel = not_AddModelName_ToDescription,
                Separator = separator_CommercialName_Name ?? " ",
                RateNDS = RateNDS,
                ImportResult = importResult
            };
            return loader.Load(xdoc);
        }

        /// <summary>
        /// Where one goods item lists several rates of one payment, keeps one calculation per
        /// payment with the amounts summed. The document is changed in place.
        /// </summary>
        public static void TransformFSMultipleRatesToSingleRate(XDocument xdoc)
        {
            // A null or rootless document is left as it is, without error.
            if (xdoc == null || xdoc.Root == null)
            {
                return;
            }

            // ToList takes the goods items up front, before payment elements are removed from the
            // tree.
            foreach (XElement goods in xdoc.Descendants(NsMain + "ESADout_CUGoods").ToList())
            {
                // Calculations are grouped by mode code and payment code joined with a bar. A
                // missing element casts to null and joins as an empty part, so calculations
                // lacking both codes fall into one group. Only groups of two or more are merged.
                var groups = goods.Elements(NsMain + "ESADout_CUCustomsPaymentCalculation")
                    .GroupBy(p => (string)p.Element(NsCatESAD + "PaymentModeCode") + "|" + (string)p.Element(NsCatESAD + "PaymentCode"))
                    .Where(g => g.Count() > 1)
                    .ToList();
                foreach (var group in groups)
                {
                    XElement first = group.First();
                    // Blank or missing amounts count as 0, and an unparsable amount throws
                    // FormatException, which is not caught here. For example, amounts "100,5" and
                    // "20" sum to 120.5.
                    decimal sum = group.Sum(p => ParseDecimal((string)p.Element(NsCatESAD + "PaymentAmount")) ?? 0m);
                    XElement amount = first.Element(NsCatESAD + "PaymentAmount");
                    // The sum is written with invariant culture into the first calculation, which
                    // keeps its rate and other children; if that calculation had no amount
                    // element, one is added.
                    if (amount == null)
                    {
                        first.Add(new XElement(NsCatESAD + "PaymentAmount", sum.ToString(CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        amount.Value = sum.ToString(CultureInfo.InvariantCulture);
                    }
                    // Every other calculation of the group is removed; ToList is taken first so
                    // the removal does not disturb the enumeration.
                    foreach (XElement other in group.Skip(1).ToList())
                    {
                        other.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Blank text gives null. A comma becomes a point before the invariant parse, so "12,5" and
        /// "12.5" both give 12.5, but a value holding both, such as "1,234.5", becomes "1.234.5"
        /// and throws FormatException.
        /// </summary>
        internal static decimal? ParseDecimal(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return decimal.Parse(text.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Tries a general invariant parse first and keeps only the calendar date as written,
        /// dropping any time and offset. Then it tries exactly "dd.MM.yyyy" or the six-digit
        /// "ddMMyy". Anything else throws FormatException with the text. Blank text gives null.
        /// </summary>
        internal static DateTime? ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            DateTimeOffset value;
            if (DateTimeOffset.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return value.Date;
            }
            DateTime date;
            if (DateTime.TryParseExact(text.Trim(), new[] { "dd.MM.yyyy", "ddMMyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            throw new FormatException("Некорректная дата: " + text);
        }

        /// <summary>
        /// Specification product of the SpecificationData instruction.
        /// </summary>
        private class SpecificationItem
        {
            /// <summary>
            /// Null when the ID text is not a GUID.
            /// </summary>
            public Guid? ID;
            public string Identifier;
            /// <summary>
            /// Null when absent or empty; positions without a number are dealt marking codes after
            /// all numbered ones.
            /// </summary>
            public int? ProductNumber;
            public decimal? GoodsQuantity;
            public string InvoiceNumber;
            public DateTime? InvoiceDate;
        }

        /// <summary>
        /// State of one load. key numbers every product and position of the document from 1 in
        /// creation order. goodsNumber holds the current goods item's number, both for Fail's
        /// messages and as the base for the next item's number.
        /// </summary>
        private class Loader
        {
            public bool AddVin;
            public bool AddArticle;
            public bool AddFullDescription;
            public bool AddCommercialName;
            public bool NotAddModel;
            public string Separator;
            /// <summary>
            /// Copied into RateNDSGoodsTS of every goods item and position; the RateNDS text of a
            /// goods item comes from its payment calculations instead.
            /// </summary>
            public decimal RateNDS;
            /// <summary>
            /// When null, Fail throws on the first unreadable value; otherwise the errors are
            /// collected and the load goes on.
            /// </summary>
            public FileImportResult ImportResult;

            /// <summary>
            /// Incremented before use, so the first goods item gets Key 1 and its positions take
            /// the keys right after it.
            /// </summary>
            private int key;
            private int goodsNumber;

            public Document Load(XDocument xdoc)
            {
                XElement root = xdoc.Root;
                var document = new Document();

                // Header values come from GetDTInfo when it returns one. A GtdRegistryNumber2
                // equal to DateTime.MinValue is taken as unset and leaves the document's own
                // value.
                DTInfo info = VskladContext.GetDTInfo(xdoc);
                if (info != null)
                {
                    document.GtdRegistryNumber1 = info.GtdRegistryNumber1;
                    if (info.GtdRegistryNumber2 != DateTime.MinValue)
                    {
                        document.GtdRegistryNumber2 = info.GtdRegistryNumber2;
                    }
                    document.GtdRegistryNumber3 = info.GtdRegistryNumber3;
                    document.Consignor = info.Consignor ?? string.Empty;
                    document.Consignee = info.Consignee ?? string.Empty;
                    document.DocumentType = info.DocumentType;
                    document.CorrectionNumber = info.CorrectionNumber;
                    document.TotalCustCost = info.TotalCustomsCost;
                    document.ContractCurrencyCode = info.Currency;
                }
                // A missing procedure or mode becomes an empty string. ExecutionDate goes through
                // ParseDate directly, not ReadDate, so an unreadable date throws even when there
                // is an import result.
                document.CustomsProcedure = (string)root.Element(NsMain + "CustomsProcedure") ?? string.Empty;
                document.CustomsModeCode = (string)root.Element(NsMain + "CustomsModeCode") ?? string.Empty;
                document.ExecutionDate = ParseDate((string)root.Element(NsMain + "ExecutionDate"));

                // The specification ID comes from a SpecificationID processing instruction
                // directly under the root; data that is not a GUID is ignored.
                XProcessingInstruction specificationId = root.Nodes().OfType<XProcessingInstruction>()
                    .FirstOrDefault(pi => pi.Target == "SpecificationID");
                Guid id;
                if (specificationId != null && Guid.TryParse(specificationId.Data.Trim(), out id))
                {
                    document.SpecificationID = id;
                }

                XElement shipment = root.Element(NsMain + "ESADout_CUGoodsShipment");
                if (shipment != null)
                {
                    // The contract terms are found by a local name ending in MainContractTerms, in
                    // any namespace. Their rate goes through ParseDecimal directly, so an
                    // unreadable rate throws even when there is an import result.
                    XElement terms = shipment.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("MainContractTerms"));
                    document.ContractCurrencyRate = terms == null ? null : ParseDecimal((string)terms.Element(NsCatESAD + "ContractCurrencyRate"));
                    // Goods items load in document order, each adding its product and then its
                    // positions to document.Products.
                    foreach (XElement goods in shipment.Elements(NsMain + "ESADout_CUGoods"))
                    {
                        LoadGoods(document, goods);
                    }
                }

                return document;
            }

            private void LoadGoods(Document document, XElement goods)
            {
                // GoodsNumeric gives the number. When it is missing, blank or unreadable, the
                // previous number plus one is used, so a first item numbered 1 followed by two
                // items without numbers gives 1, 2 and 3.
                goodsNumber = ReadInt(goods, NsCatESAD + "GoodsNumeric") ?? goodsNumber + 1;
                // The goods item takes the next Key and has no ParentKey. Weights and costs go
                // through ReadDecimal, so a bad value is passed to Fail and stays null if the load
                // goes on.
                var product = new Product
                {
                    ID = Guid.NewGuid(),
                    DocumentID = document.ID,
                    Document = document,
                    ProductType = VskladProductType.DTProduct,
                    Key = ++key,
                    DTProductNumber = goodsNumber,
                    Tnved = (string)goods.Element(NsCatESAD + "GoodsTNVEDCode") ?? string.Empty,
                    Brutto = ReadDecimal(goods, NsCatESAD + "GrossWeightQuantity"),
                    Netto = ReadDecimal(goods, NsCatESAD + "NetWeightQuantity"),
                    InvoiceCost = ReadDecimal(goods, NsCatESAD + "InvoicedCost"),
                    CustomsCost = ReadDecimal(goods, NsCatESAD + "CustomsCost"),
                    StatisticalCost = ReadDecimal(goods, NsCatESAD + "StatisticalCost"),
                    OriginCountryCode = (string)goods.Element(NsCatESAD + "OriginCountryCode") ?? string.Empty,
                    OriginCountryName = (string)goods.Element(NsCatESAD + "OriginCountryName") ?? string.Empty,
                    RateNDSGoodsTS = RateNDS,
                };

                // The groups of graph 31 are read once and shared by BuildName, the
                // first-information fill and LoadPositions.
                List<XElement> groups = goods.Elements(NsCatESAD + "GoodsGroupDescription").ToList();
                // The vehicle element is looked for in the main namespace first, then in the ESAD
                // one.
                XElement automobile = goods.Element(NsMain + "GoodsAutomobile") ?? goods.Element(NsCatESAD + "GoodsAutomobile");

                product.Name = BuildName(goods, groups, automobile);

                // Preferences of graph 36: fee, duty, excise and VAT.
                XElement preferences = goods.Element(NsCatESAD + "Preferencii");
                // Without a Preferencii element the four preference fields keep their values as
                // constructed; with one, each missing child becomes an empty string.
                if (preferences != null)
                {
                    product.PrefSbor = (string)preferences.Element(NsCatESAD + "CustomsTax") ?? string.Empty;
                    product.PrefDuty = (string)preferences.Element(NsCatESAD + "CustomsDuty") ?? string.Empty;
                    product.PrefExcise = (string)preferences.Element(NsCatESAD + "Excise") ?? string.Empty;
                    product.PrefNDS = (string)preferences.Element(NsCatESAD + "Rate") ?? string.Empty;
                }

                XElement supplementary = goods.Element(NsCatESAD + "SupplementaryGoodsQuantity");
                if (supplementary != null)
                {
                    product.GoodsQuantity = ReadDecimal(supplementary, NsCatRu + "GoodsQuantity");
                    product.UnitQualifierCode = (string)supplementary.Element(NsCatRu + "MeasureUnitQualifierCode") ?? string.Empty;
                    product.UnitQualifierName = (string)supplementary.Element(NsCatRu + "MeasureUnitQualifierName") ?? string.Empty;
                }

                // Only the first group that has GoodsGroupInformation fills the goods item's own
                // details; the other groups fill only their positions.
                XElement firstInformation = groups.Select(g => g.Element(NsCatESAD + "GoodsGroupInformation")).FirstOrDefault(i => i != null);
                if (firstInformation != null)
                {
                    FillFromInformation(product, firstInformation);
                }
                // Vehicle values replace those just taken from the group information, but only
                // where the vehicle element has them; a missing element keeps the earlier value.
                if (automobile != null)
                {
                    product.EngineVolumeQuanity = ReadDecimal(automobile, NsCatRu + "EngineVolumeQuanity") ?? product.EngineVolumeQuanity;
                    product.GoodsModel = (string)automobile.Element(NsCatRu + "Model") ?? product.GoodsModel;
                    product.GoodsMark = (string)automobile.Element(NsCatRu + "Mark") ?? product.GoodsMark;
                }

                // Each presented document becomes a G44 entry in file order; an unreadable date is
                // passed to Fail and left null.
                foreach (XElement presented in goods.Elements(NsMain + "ESADout_CUPresentedDocument"))
                {
                    product.G44Data.List.Add(new G44Item
                    {
                        DocumentCode = (string)presented.Element(NsCatESAD + "PresentedDocumentModeCode") ?? string.Empty,
                        DocumentNum = (string)presented.Element(NsCatRu + "PrDocumentNumber") ?? string.Empty,
                        DocumentDate = ReadDate(presented, NsCatRu + "PrDocumentDate"),
                    });
                }
                // The first entry that G44InvoiceDocuments.IsInvoice accepts gives the goods
                // item's invoice number and date; without one, both stay unset.
                G44Item invoice = product.G44Data.List.FirstOrDefault(G44InvoiceDocuments.IsInvoice);
                if (invoice != null)
                {
                    product.InvoiceNumber = invoice.DocumentNum;
                    product.InvoiceDate = invoice.DocumentDate;
                }

                // Payments accumulate per kind: two calculations of one kind sum their amounts,
                // while the rate text is the last one's.
                foreach (XElement payment in goods.Elements(NsMain + "ESADout_CUCustomsPaymentCalculation"))
                {
                    ApplyPayment(product, payment);
                }

                // The goods item is added before LoadPositions runs, so it comes before its
                // positions in document.Products and its Key is lower than theirs.
                document.Products.Add(product);
                LoadPositions(document, product, goods, groups, automobile);
            }

            /// <summary>
            /// One position per specification product, or per group of graph 31 when the
            /// declaration carries no specification data; marking codes go one to a position in
            /// that order.
            /// </summary>
            private void LoadPositions(Document document, Product goodsProduct, XElement goods, List<XElement> groups, XElement automobile)
            {
                // positions first collects the plain group positions; specification positions are
                // gathered apart and appended later in product-number order.
                var positions = new List<Product>();
                var specificationPositions = new List<Tuple<SpecificationItem, Product>>();
                // Specification data on the vehicle element belongs to the whole goods item, not
                // to one group.
                List<SpecificationItem> automobileItems = automobile == null ? new List<SpecificationItem>() : ReadSpecificationData(automobile);

                foreach (XElement group in groups)
                {
                    XElement information = group.Element(NsCatESAD + "GoodsGroupInformation");
                    List<SpecificationItem> items = information == null ? new List<SpecificationItem>() : ReadSpecificationData(information);
                    // A group's name joins its descriptions untrimmed; a group with none takes the
                    // goods item's built name.
                    string groupName = string.Join(" ", group.Elements(NsCatESAD + "GoodsDescription").Select(e => e.Value));
                    if (string.IsNullOrEmpty(groupName))
                    {
                        groupName = goodsProduct.Name;
                    }

                    // A group becomes one plain DTSubProduct only when neither it nor the vehicle
                    // has specification data. If the vehicle has some, a group without its own
                    // items adds no position at all.
                    if (items.Count == 0 && automobileItems.Count == 0)
                    {
                        Product position = NewPosition(document, goodsProduct, VskladProductType.DTSubProduct, groupName);
                        if (information != null)
                        {
                            FillFromInformation(position, information);
                            // A plain position takes its quantity and unit from
                            // GoodsGroupQuantity; without that element they stay unset.
                            XElement quantity = information.Element(NsCatESAD + "GoodsGroupQuantity");
                            if (quantity != null)
                            {
                                position.GoodsQuantity = ReadDecimal(quantity, NsCatRu + "GoodsQuantity");
                                position.UnitQualifierCode = (string)quantity.Element(NsCatRu + "MeasureUnitQualifierCode") ?? string.Empty;
                                position.UnitQualifierName = (string)quantity.Element(NsCatRu + "MeasureUnitQualifierName") ?? string.Empty;
                            }
                        }
                        positions.Add(position);
                        continue;
                    }

                    // Each specification product of the group becomes a SpecificationProduct
                    // position named after the group, with the group's details filled first and
                    // the item's own values laid over them.
                    foreach (SpecificationItem item in items)
                    {
                        Product position = NewPosition(document, goodsProduct, VskladProductType.SpecificationProduct, groupName);
                        if (information != null)
                        {
                            FillFromInformation(position, information);
                        }
                        ApplySpecificationItem(position, item);
                        specificationPositions.Add(Tuple.Create(item, position));
                    }
                }

                // Vehicle specification products are named after the goods item and take no group
                // details.
                foreach (SpecificationItem item in automobileItems)
                {
                    Product position = NewPosition(document, goodsProduct, VskladProductType.SpecificationProduct, goodsProduct.Name);
                    ApplySpecificationItem(position, item);
                    specificationPositions.Add(Tuple.Create(item, position));
                }

                // Codes follow the product numbers of the specification, not the order of the
                // instruction.
                positions.AddRange(specificationPositions
                    .OrderBy(t => t.Item1.ProductNumber ?? int.MaxValue)
                    .Select(t => t.Item2));

                // Codes are dealt by index. With positions A, B and C (plain ones first, then
                // specification ones by number, unnumbered last) and codes x and y, A gets x, B
                // gets y and C gets none.
                List<string> codes = ReadMarkingCodes(goods, groups);
                if (codes.Count > 0)
                {
                    // The goods item keeps all codes joined by comma and space, including any left
                    // over when there are more codes than positions.
                    goodsProduct.MarkingCode = string.Join(", ", codes);
                    for (int i = 0; i < positions.Count && i < codes.Count; i++)
                    {
                        positions[i].MarkingCode = codes[i];
                    }
                }
            }

            /// <summary>
            /// Each position takes the next Key, points to its goods item through ParentKey, copies
            /// its number, TNVED code and origin, and is added to document.Products at once.
            /// </summary>
            private Product NewPosition(Document document, Product goodsProduct, VskladProductType type, string name)
            {
                var position = new Product
                {
                    ID = Guid.NewGuid(),
                    DocumentID = document.ID,
                    Document = document,
                    ProductType = type,
                    Key = ++key,
                    ParentKey = goodsProduct.Key,
                    DTProductNumber = goodsProduct.DTProductNumber,
                    Tnved = goodsProduct.Tnved,
                    Name = name ?? string.Empty,
                    OriginCountryCode = goodsProduct.OriginCountryCode,
                    OriginCountryName = goodsProduct.OriginCountryName,
                    RateNDSGoodsTS = RateNDS,
                };
                document.Products.Add(position);
                return position;
            }

            /// <summary>
            /// ID and product number are always overwritten, nulls included. Quantity and
            /// identifier are replaced only when the item has them. Invoice number and date are
            /// taken together, and only when the item has a number, so a date without a number is
            /// dropped.
            /// </summary>
            private static void ApplySpecificationItem(Product position, SpecificationItem item)
            {
                position.SpecificationProductID = item.ID;
                position.SpecificationProductNumber = item.ProductNumber;
                position.GoodsQuantity = item.GoodsQuantity ?? position.GoodsQuantity;
                if (!string.IsNullOrEmpty(item.Identifier))
                {
                    position.Identifier = item.Identifier;
                }
                if (!string.IsNullOrEmpty(item.InvoiceNumber))
                {
                    position.InvoiceNumber = item.InvoiceNumber;
                    position.InvoiceDate = item.InvoiceDate;
                }
            }

            /// <summary>
            /// Each value replaces the product's only when its element exists, and an empty string
            /// element still replaces it with an empty string. Dates and decimals go through
            /// ReadDate and ReadDecimal, so an empty or bad value keeps the old one, and a bad one
            /// is also passed to Fail.
            /// </summary>
            private void FillFromInformation(Product product, XElement information)
            {
                product.Manufacturer = (string)information.Element(NsCatESAD + "Manufacturer") ?? product.Manufacturer;
                product.TradeMark = (string)information.Element(NsCatESAD + "TradeMark") ?? product.TradeMark;
                product.GoodsMark = (string)information.Element(NsCatESAD + "GoodsMark") ?? product.GoodsMark;
                product.GoodsModel = (string)information.Element(NsCatESAD + "GoodsModel") ?? product.GoodsModel;
                product.Article = (string)information.Element(NsCatESAD + "GoodsMarking") ?? product.Article;
                product.GoodsStandard = (string)information.Element(NsCatESAD + "GoodsStandard") ?? product.GoodsStandard;
                product.GoodsSort = (string)information.Element(NsCatESAD + "GoodsSort") ?? product.GoodsSort;
                product.SerialNumbers = (string)information.Element(NsCatESAD + "SerialNumber") ?? product.SerialNumbers;
                product.Ntin = (string)information.Element(NsCatESAD + "Ntin") ?? product.Ntin;
                product.Gtin = (string)information.Element(NsCatESAD + "Gtin") ?? product.Gtin;
                product.WoodSortiment = (string)information.Element(NsCatESAD + "WoodSortiment") ?? product.WoodSortiment;
                product.WoodKind = (string)information.Element(NsCatESAD + "WoodKind") ?? product.WoodKind;
                product.Dimensions = (string)information.Element(NsCatESAD + "Dimensions") ?? product.Dimensions;
                product.DateIssue = ReadDate(information, NsCatESAD + "DateIssue") ?? product.DateIssue;
                product.EngineVolumeQuanity = ReadDecimal(information, NsCatESAD + "EngineVolumeQuanity") ?? product.EngineVolumeQuanity;
            }

            /// <summary>
            /// Description of graph 31 with what the settings add: the model, the article and the
            /// VIN of a vehicle.
            /// </summary>
            private string BuildName(XElement goods, List<XElement> groups, XElement automobile)
            {
                // The goods item's own descriptions are trimmed and joined by spaces; only when
                // that gives an empty string are all groups' descriptions used instead.
                string name = string.Join(" ", goods.Elements(NsCatESAD + "GoodsDescription").Select(e => e.Value.Trim()));
                if (string.IsNullOrEmpty(name))
                {
                    name = string.Join(" ", groups.SelectMany(g => g.Elements(NsCatESAD + "GoodsDescription")).Select(e => e.Value.Trim()));
                }

                // Model and article come from the first group information, the same one LoadGoods
                // uses.
                XElement information = groups.Select(g => g.Element(NsCatESAD + "GoodsGroupInformation")).FirstOrDefault(i => i != null);
                string commercialName = (string)goods.Element(NsCatESAD + "CommercialName");
                // The commercial name goes in front, joined by Separator: name "Bolt", separator "
                // " and commercial name "M8" give "M8 Bolt".
                if (AddCommercialName && !string.IsNullOrEmpty(commercialName))
                {
                    name = commercialName + Separator + name;
                }
                // The group's model is taken when its element exists, even if empty, and the
                // vehicle's model otherwise. It is appended unless NotAddModel is set or the name
                // already contains it, compared case-sensitively.
                string model = (string)information?.Element(NsCatESAD + "GoodsModel") ?? (string)automobile?.Element(NsCatRu + "Model");
                if (!NotAddModel && !string.IsNullOrEmpty(model) && !name.Contains(model))
                {
                    name += " " + model;
                }
                string article = (string)information?.Element(NsCatESAD + "GoodsMarking");
                if (AddArticle && !string.IsNullOrEmpty(article))
                {
                    name += " " + article;
                }
                string fullDescription = (string)automobile?.Element(NsCatRu + "FullDescription");
                if (AddFullDescription && !string.IsNullOrEmpty(fullDescription))
                {
                    name += " " + fullDescription;
                }
                // Appended parts follow a fixed order: model, article, full description, then "VIN
                // " with the VIN; the result is trimmed at both ends only.
                string vin = (string)automobile?.Element(NsCatRu + "VINID");
                if (AddVin && !string.IsNullOrEmpty(vin))
                {
                    name += " VIN " + vin;
                }
                return name.Trim();
            }

            /// <summary>
            /// Mode 1010 fills the Sbor fields, 2010 the Duty, 2040 SafeDuty, 2050 Antidemping and
            /// 2060 Special fields, and 5010 and 5060 both fill the NDS fields; other modes are
            /// ignored. The mode code is kept only for 2010 to 2060. The amount is read before the
            /// switch, so an unreadable amount goes to Fail even for an ignored mode.
            /// </summary>
            private void ApplyPayment(Product product, XElement payment)
            {
                string mode = (string)payment.Element(NsCatESAD + "PaymentModeCode") ?? string.Empty;
                decimal? amount = ReadDecimal(payment, NsCatESAD + "PaymentAmount");
                string rate = FormatRate(payment);
                switch (mode)
                {
                    case "1010":
                        product.PaymentSbor = Add(product.PaymentSbor, amount);
                        product.RateSbor = rate;
                        break;
                    case "2010":
                        product.PaymentDuty = Add(product.PaymentDuty, amount);
                        product.RateDuty = rate;
                        product.PaymentModeCodeDuty = mode;
                        break;
                    case "2040":
                        product.PaymentSafeDuty = Add(product.PaymentSafeDuty, amount);
                        product.RateSafeDuty = rate;
                        product.PaymentModeCodeSafeDuty = mode;
                        break;
                    case "2050":
                        product.PaymentAntidemping = Add(product.PaymentAntidemping, amount);
                        product.RateAntidemping = rate;
                        product.PaymentModeCodeAntidemping = mode;
                        break;
                    case "2060":
                        product.PaymentSpecial = Add(product.PaymentSpecial, amount);
                        product.RateSpecial = rate;
                        product.PaymentModeCodeSpecial = mode;
                        break;
                    case "5010":
                    case "5060":
                        product.PaymentNDS = Add(product.PaymentNDS, amount);
                        product.RateNDS = rate;
                        break;
                }
            }

            /// <summary>
            /// A missing amount leaves the sum as it was, null included; a present one starts a
            /// null sum from 0, so null plus 5 gives 5.
            /// </summary>
            private static decimal? Add(decimal? sum, decimal? amount)
            {
                if (amount == null)
                {
                    return sum;
                }
                return (sum ?? 0m) + amount.Value;
            }

            /// <summary>
            /// A "%" rate type gives, for example, "5%". Any other type gives the rate followed by
            /// a space and the currency code when one is present, as in "0.5 EUR". No rate gives an
            /// empty string.
            /// </summary>
            private static string FormatRate(XElement payment)
            {
                string rate = (string)payment.Element(NsCatESAD + "Rate");
                if (string.IsNullOrEmpty(rate))
                {
                    return string.Empty;
                }
                string type = (string)payment.Element(NsCatESAD + "RateTypeCode");
                if (type == "%")
                {
                    return rate + "%";
                }
                string currency = (string)payment.Element(NsCatESAD + "RateCurrencyCode");
                return string.IsNullOrEmpty(currency) ? rate : rate + " " + currency;
            }

            /// <summary>
            /// Marking codes of the goods item: those of graph 31 groups, the Marking list of the
            /// declaration module, and the CIM ranges.
            /// </summary>
            private static List<string> ReadMarkingCodes(XElement goods, List<XElement> groups)
            {
                // Codes are read in three passes and concatenated in this order: group MarkingCode
                // elements, then the Marking list without a namespace, then the CIM ranges. This
                // order decides which position gets which code.
                var codes = new List<string>();
                codes.AddRange(groups
                    .SelectMany(g => g.Elements(NsCatESAD + "GoodsGroupInformation"))
                    .SelectMany(i => i.Elements(NsCatESAD + "MarkingCode"))
                    .Select(e => e.Value.Trim()));

                XElement marking = goods.Element("Marking");
                if (marking != null)
                {
                    // Items with no ExportGraph or with "31.13" are kept; an empty ExportGraph is
                    // not null, so such an item is skipped.
                    codes.AddRange(marking.Elements("Item")
                        .Where(i => (string)i.Element("ExportGraph") == null || (string)i.Element("ExportGraph") == "31.13")
                        .Select(i => ((string)i.Element("MarkingCode") ?? string.Empty).Trim()));
                }

                foreach (XElement details in goods.Elements(NsCatESAD + "CIMIdDetails"))
                {
                    // Only FirstCIMID is read, so each range adds one code.
                    codes.AddRange(details.Elements(NsCatESAD + "CIMRange")
                        .Select(r => ((string)r.Element(NsCatESAD + "FirstCIMID") ?? string.Empty).Trim()));
                }

                // Empty codes are dropped last, after trimming, so a blank entry takes no
                // position.
                return codes.Where(c => c.Length > 0).ToList();
            }

            /// <summary>
            /// Reads the SpecificationData instruction: its text is the XML of the specification
            /// products (Data or SpecificationData with Product children).
            /// </summary>
            private static List<SpecificationItem> ReadSpecificationData(XElement parent)
            {
                // Instructions are read in document order. Their data must be well-formed XML,
                // otherwise XElement.Parse throws XmlException, which is not caught here.
                var result = new List<SpecificationItem>();
                foreach (XProcessingInstruction instruction in parent.Nodes().OfType<XProcessingInstruction>()
                    .Where(pi => pi.Target == "SpecificationData"))
                {
                    XElement data = XElement.Parse(instruction.Data);
                    // DescendantsAndSelf finds Product elements at any depth, and the root itself
                    // when it is a Product, so both a single Product and a wrapper around several
                    // are read.
                    foreach (XElement item in data.DescendantsAndSelf("Product"))
                    {
                        Guid id;
                        result.Add(new SpecificationItem
                        {
                            ID = Guid.TryParse((string)item.Element("ID"), out id) ? id : (Guid?)null,
                            Identifier = (string)item.Element("Identifier"),
                            ProductNumber = string.IsNullOrEmpty((string)item.Element("ProductNumber"))
                                ? (int?)null
                                : int.Parse((string)item.Element("ProductNumber"), CultureInfo.InvariantCulture),
                            GoodsQuantity = ParseDecimal((string)item.Element("GoodsQuantity")),
                            InvoiceNumber = (string)item.Element("InvoiceNumber"),
                            InvoiceDate = ParseDate((string)item.Element("InvoiceDate")),
                        });
                    }
                }
                return result;
            }

            /// <summary>
            /// A missing or blank element gives null; a bad value is passed to Fail and gives null
            /// when the load goes on.
            /// </summary>
            private decimal? ReadDecimal(XElement parent, XName name)
            {
                XElement element = parent.Element(name);
                if (element == null)
                {
                    return null;
                }
                try
                {
                    return ParseDecimal(element.Value);
                }
                catch (FormatException exception)
                {
                    Fail(element, exception);
                    return null;
                }
            }

            /// <summary>
            /// The value is trimmed and parsed as an invariant integer; a number too large for int
            /// throws OverflowException, which this catch does not take.
            /// </summary>
            private int? ReadInt(XElement parent, XName name)
            {
                XElement element = parent.Element(name);
                if (element == null || string.IsNullOrWhiteSpace(element.Value))
                {
                    return null;
                }
                try
                {
                    return int.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
                }
                catch (FormatException exception)
                {
                    Fail(element, exception);
                    return null;
                }
            }

            /// <summary>
            /// A missing or blank element gives null; ParseDate's FormatException is passed to
            /// Fail, and the result is null when the load goes on.
            /// </summary>
            private DateTime? ReadDate(XElement parent, XName name)
            {
                XElement element = parent.Element(name);
                if (element == null)
                {
                    return null;
                }
                try
                {
                    return ParseDate(element.Value);
                }
                catch (FormatException exception)
                {
                    Fail(element, exception);
                    return null;
                }
            }

            /// <summary>
            /// Writes the bad value to the import result, or throws when there is none.
            /// </summary>
            private void Fail(XElement element, FormatException exception)
            {
                // Without an import result the exception names the tag, the goods number and the
                // bad value, with the parse error as its inner exception. With one, a LoadError
                // entry is added and the reader returns null. While GoodsNumeric itself is read,
                // the number shown is the previous item's.
                if (ImportResult == null)
                {
                    throw new FormatException(
                        "Не удалось загрузить тег \"" + element.Name.LocalName + "\" (товар №" + goodsNumber + "): \"" + element.Value + "\"",
                        exception);
                }
                ImportResult.Errors.Add(new FileImportError(FileImportErrorType.LoadError,
                    "Не удалось загрузить тег \"" + element.Name.LocalName + "\" (товар №" + goodsNumber + ")",
                    "Значение \"" + element.Value + "\": " + exception.Message));
            }
        }
    }
}
