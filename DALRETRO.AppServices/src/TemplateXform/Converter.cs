/*
 * Builds a new ESADout_CU document from a Keden goods declaration by copying selected values from
 * the declaration, its shipment, parties and goods items into output elements. Convert checks the
 * root, finds the GoodsDeclaration element and passes it to a Conversion object, whose Build reads
 * the source only through Take, TakeAll and Value. Each of those marks the elements it touches as
 * bound and records their prefixed tag as known. When a report is given, Report then walks the
 * declaration again and lists every child that was not bound, so it relies on Build having run
 * first on the same Conversion. Out drops empty values, so a missing source tag produces no output
 * element rather than an empty one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace TemplateXform
{
    /// <summary>
    /// Converts a Kazakh Keden goods declaration (the EEC GoodsDeclaration, bare or inside
    /// KedenGoodsDeclaration) into the electronic copy layout ESADout_CU 5.0.7 that the warehouse
    /// loader reads. With a report it also lists the tags it did not know or did not use.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Build declares NsCatRu and NsCatESAD on the output root as cat_ru and catESAD_cu, so the
        /// child elements in those namespaces serialize with those prefixes; NsMain is the root's
        /// own namespace.
        /// </summary>
        private static readonly XNamespace NsMain = "urn:customs.ru:Information:CustomsDocuments:ESADout_CU:5.0.7";
        private static readonly XNamespace NsCatRu = "urn:customs.ru:CommonAggregateTypes:5.0.7";
        private static readonly XNamespace NsCatESAD = "urn:customs.ru:CUESADCommonAggregateTypesCust:5.0.7";

        /// <summary>
        /// Written unchanged as the DocumentModeID attribute on the root of every output document.
        /// </summary>
        private const string DocumentModeID = "1006107E";

        /// <summary>
        /// Tags of the template that this conversion does not take a value from, with what the
        /// template says of them. A tag in neither this list nor the bound ones is unrecognised.
        /// </summary>
        private static readonly Dictionary<string, string> TemplateOnlyTags = new Dictionary<string, string>
        {
            { "csdo:EDocCode", "Код электронного документа" },
            { "csdo:EDocId", "Идентификатор электронного документа" },
            { "csdo:EDocDateTime", "Дата и время электронного документа" },
            { "csdo:AddressKindCode", "Код вида адреса" },
            { "csdo:PostCode", "Почтовый индекс" },
            { "csdo:BuildingNumberId", "Номер дома" },
            { "csdo:RoomNumberId", "Номер помещения" },
            { "csdo:RegionName", "Регион" },
            { "csdo:DistrictName", "Район" },
            { "csdo:SettlementName", "Населенный пункт" },
            { "casdo:RefReferenceLineId", "Ссылка на строку документа" },
            { "casdo:LineId", "Номер строки" },
            { "casdo:EDocIndicatorCode", "Признак электронного документа" },
            { "csdo:UnifiedCountryCode", "Код страны" },
            { "csdo:TaxpayerId", "Идентификатор налогоплательщика" },
            { "csdo:BankId", "Идентификатор банка" },
            { "csdo:EndDate", "Дата окончания" },
            { "csdo:ObjectOrdinal", "Порядковый номер" },
            { "casdo:InformationKindCode", "Код вида сведений" },
            { "casdo:PaymentGuaranteeMethodCode", "Способ обеспечения" },
            { "casdo:GuaranteeAmount", "Сумма обеспечения" },
            { "csdo:DocName", "Наименование документа" },
            { "casdo:CustomsDocumentId", "Номер таможенного документа" },
            { "csdo:CustomsOfficeCode", "Код таможенного органа" },
            { "csdo:DocCreationDate", "Дата документа" },
            { "csdo:DocId", "Номер документа" },
            { "csdo:DocKindCode", "Код вида документа" },
            { "casdo:PreDeclarationNetMassMeasure", "Вес нетто по предшествующему документу" },
            { "casdo:CustomsValueAmount", "Таможенная стоимость" },
            { "casdo:GoodsMeasure", "Количество в доп. единице" },
            { "casdo:CustomsTaxModeCode", "Код вида платежа" },
            { "csdo:CommodityCode", "Код ТН ВЭД" },
            { "csdo:UnifiedNetMassMeasure", "Вес нетто" },
            { "casdo:GoodsDescriptionText", "Описание товара" },
            { "casdo:ConsignmentItemOrdinal", "Номер товара" },
            { "csdo:CityName", "Город" },
            { "csdo:StreetName", "Улица" },
            { "ccdo:SubjectAddressDetails", "Адрес" },
            { "cacdo:ProcessingPlaceDetails", "Место переработки" },
            { "cacdo:ProcessingProductDetails", "Продукт переработки" },
            { "cacdo:GoodsItemProcessingDetails", "Сведения о переработке" },
            { "cacdo:DefferedPaymentDetails", "Отсрочка платежей" },
            { "cacdo:PaymentSheduleDetails", "График платежей" },
            { "cacdo:PaymentGuaranteeDetails", "Обеспечение уплаты" },
            { "cacdo:GuaranteeDocDetails", "Документ обеспечения" },
            { "cacdo:CustomsDocIdDetails", "Регистрационный номер" },
            { "cacdo:PrecedingGoodsDetails", "Товар предшествующего документа" },
            { "cacdo:GoodsMeasureDetails", "Количество товара" },
            { "cacdo:CommodityGroupItemDetails", "Сведения о товаре группы" },
            { "cacdo:CommodityDescriptionDetails", "Описание товара группы" },
            { "cacdo:ManufacturerDetails", "Производитель" },
            { "cacdo:OriginCountryDetails", "Страна происхождения" },
            { "cacdo:DocumentPresentingDetails", "Сведения о представлении документа" },
        };

        /// <summary>
        /// True when the document is a Keden goods declaration: the bare GoodsDeclaration or the
        /// KedenGoodsDeclaration wrapper.
        /// </summary>
        public static bool IsKedenGoodsDeclaration(XDocument xdoc)
        {
            // A null document or one without a root counts as not a declaration instead of
            // throwing, so Convert raises its own InvalidOperationException for it.
            if (xdoc == null || xdoc.Root == null)
            {
                return false;
            }
            // Only the local name is compared, so a root named GoodsDeclaration or
            // KedenGoodsDeclaration matches whatever namespace it is in.
            string name = xdoc.Root.Name.LocalName;
            return name == "GoodsDeclaration" || name == "KedenGoodsDeclaration";
        }

        /// <summary>
        /// The new EEC format, as against the old ESADout_CU.
        /// </summary>
        public static bool IsNewFormatDeclaration(XDocument xdoc)
        {
            // Gives the same answer as IsKedenGoodsDeclaration for every document.
            return IsKedenGoodsDeclaration(xdoc);
        }

        /// <summary>
        /// Without a report the Report pass is skipped, and only the converted document is
        /// produced.
        /// </summary>
        public static XDocument Convert(XDocument xdoc)
        {
            return Convert(xdoc, null);
        }

        public static XDocument Convert(XDocument xdoc, ConversionReport report)
        {
            // Rejects anything whose root is not one of the two accepted names, before any output
            // is built.
            if (!IsKedenGoodsDeclaration(xdoc))
            {
                throw new InvalidOperationException("Документ не является декларацией на товары в формате Кеден");
            }

            // For the wrapper only its direct children are searched and the first GoodsDeclaration
            // is used; First throws InvalidOperationException when the wrapper has no such child.
            XElement declaration = xdoc.Root.Name.LocalName == "GoodsDeclaration"
                ? xdoc.Root
                : xdoc.Root.Elements().First(e => e.Name.LocalName == "GoodsDeclaration");

            // A fresh Conversion for each call, so the bound elements and known tags of one
            // document never leak into the report of another.
            var conversion = new Conversion(report);
            XDocument result = conversion.Build(xdoc, declaration);
            if (report != null)
            {
                // Report must come after Build because it reads the bound set Build filled. The
                // walk starts at the declaration, so the wrapper's other children are never
                // listed.
                conversion.Report(declaration, "GoodsDeclaration");
            }
            return result;
        }

        /// <summary>
        /// One run of the conversion: remembers every source element it took a value from.
        /// </summary>
        private class Conversion
        {
            /// <summary>
            /// May be null; only Report uses it, and Convert calls Report only when a report was
            /// passed.
            /// </summary>
            private readonly ConversionReport report;
            /// <summary>
            /// XElement does not override equality, so this set holds element instances: a repeated
            /// tag is bound only at the positions actually read.
            /// </summary>
            private readonly HashSet<XElement> bound = new HashSet<XElement>();
            /// <summary>
            /// Starts with the template-only tags and gains the qualified name of every bound
            /// element. A tag read at one place therefore counts as known everywhere, so an unread
            /// copy of it elsewhere is reported as Unbound instead of Unrecognized.
            /// </summary>
            private readonly HashSet<string> knownTags = new HashSet<string>(TemplateOnlyTags.Keys);

            public Conversion(ConversionReport report)
            {
                this.report = report;
            }

            public XDocument Build(XDocument source, XElement declaration)
            {
                // The document root, which is either the wrapper or the declaration itself; the
                // processing-instruction loop and the NTIN/GTIN lookup read from it.
                XElement root = source.Root;
                // The output root; the children added to it below appear in the order of the calls
                // that add them.
                var esad = new XElement(NsMain + "ESADout_CU",
                    new XAttribute(XNamespace.Xmlns + "cat_ru", NsCatRu.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "catESAD_cu", NsCatESAD.NamespaceName),
                    new XAttribute("DocumentModeID", DocumentModeID));

                // Processing instructions (the specification the declaration was made from) go
                // over as they are.
                foreach (XProcessingInstruction instruction in source.Nodes().OfType<XProcessingInstruction>()
                    .Concat(root.Nodes().OfType<XProcessingInstruction>())
                    .Concat(declaration == root ? Enumerable.Empty<XProcessingInstruction>() : declaration.Nodes().OfType<XProcessingInstruction>()))
                {
                    // Each instruction is recreated from its target and data. Document-level ones
                    // come first, then the root's, then the declaration's when it is not the root,
                    // so the same nodes are not copied twice.
                    esad.Add(new XProcessingInstruction(instruction.Target, instruction.Data));
                }

                // Called first so that DocumentID, CustomsOffice and ExecutionDate come before
                // CustomsProcedure in the output.
                WriteRegistryNumber(declaration, esad);
                // Value returns null for a missing tag, Out then returns null, and XElement.Add
                // ignores null content, so no empty element is written.
                esad.Add(Out(NsMain, "CustomsProcedure", Value(declaration, "DeclarationKindCode")));
                esad.Add(Out(NsMain, "CustomsModeCode", Value(declaration, "CustomsProcedureCode")));

                // The declarant is read before the shipment so Party can compare the consignor's
                // and consignee's taxpayer ids with it. It is written after them.
                XElement declarant = Take(declaration, "DeclarantDetails");
                // The shipment element is always added, even when the declaration has no
                // GDGoodsShipmentDetails and it stays empty.
                var shipmentOut = new XElement(NsMain + "ESADout_CUGoodsShipment");
                esad.Add(shipmentOut);

                XElement shipment = Take(declaration, "GDGoodsShipmentDetails");
                if (shipment != null)
                {
                    // The goods count comes from the declaration itself, while the total customs
                    // value comes from the shipment.
                    shipmentOut.Add(Out(NsCatESAD, "TotalGoodsNumber", Value(declaration, "GoodsItemQuantity")));
                    shipmentOut.Add(Out(NsCatESAD, "TotalCustCost", Value(shipment, "CustomsValueAmount")));
                    // Party returns null for a missing consignor or consignee, and Add skips it.
                    shipmentOut.Add(Party(Take(shipment, "ConsignorDetails"), "ESADout_CUConsignor", declarant));
                    shipmentOut.Add(Party(Take(shipment, "ConsigneeDetails"), "ESADout_CUConsignee", declarant));
                }
                // A null comparison party means the declarant gets the equal flag only from its
                // own DeclarantEqualIndicator.
                shipmentOut.Add(Party(declarant, "ESADout_CUDeclarant", null));

                if (shipment != null)
                {
                    // The currency code is taken from an attribute of the invoice amount and the
                    // scale from an attribute of the rate. Casting a missing attribute to string
                    // gives null, so an absent part is simply left out.
                    XElement invoiceAmount = Take(shipment, "CAValueAmount");
                    XElement exchangeRate = Take(shipment, "ExchangeRate");
                    // The contract terms block is written only when at least one of the two source
                    // elements exists.
                    if (invoiceAmount != null || exchangeRate != null)
                    {
                        shipmentOut.Add(new XElement(NsMain + "ESADout_CUMainContractTerms",
                            Out(NsCatESAD, "ContractCurrencyCode", (string)invoiceAmount?.Attribute("currencyCode")),
                            Out(NsCatESAD, "ContractCurrencyRate", exchangeRate?.Value),
                            Out(NsCatESAD, "CurrencyQuantity", (string)exchangeRate?.Attribute("scaleNumber")),
                            Out(NsCatESAD, "TotalInvoiceAmount", invoiceAmount?.Value)));
                    }

                    // These records are read with Elements rather than TakeAll, so they are never
                    // marked as bound. When the root is the bare declaration, this looks for them
                    // among the declaration's own children.
                    List<XElement> itemDetails = root.Elements().Where(e => e.Name.LocalName == "KedenGoodsItemDetails").ToList();
                    // Counts groups across all goods items, not per item. If item 1 has two
                    // groups, they take records 0 and 1, and the first group of item 2 takes
                    // record 2.
                    int groupIndex = 0;
                    foreach (XElement goods in TakeAll(shipment, "GDGoodsItemDetails"))
                    {
                        // Passed by reference so the groups counted inside one item carry over to
                        // the next.
                        shipmentOut.Add(Goods(goods, itemDetails, ref groupIndex));
                    }
                }

                // The declaration sets version 1.0 and encoding utf-8 when the document is saved;
                // standalone is left out.
                return new XDocument(new XDeclaration("1.0", "utf-8", null), esad);
            }

            /// <summary>
            /// The registry number office/ddMMyy/number goes into DocumentID, the office into
            /// CustomsOffice and the date into ExecutionDate.
            /// </summary>
            private void WriteRegistryNumber(XElement declaration, XElement esad)
            {
                // If the block is absent, Take returns null and each Value below also returns
                // null, so office, date text and number are all null.
                XElement id = Take(declaration, "CustomsDocIdDetails");
                string office = Value(id, "CustomsOfficeCode");
                string dateText = Value(id, "DocCreationDate");
                string number = Value(id, "CustomsDocumentId");
                // Falls back to EDocDateTime when DocCreationDate is missing or cannot be parsed.
                // EDocDateTime is read, and so bound, only in that case.
                DateTime? date = ParseDate(dateText);
                if (date == null)
                {
                    date = ParseDate(Value(declaration, "EDocDateTime"));
                }

                // DocumentID needs all three parts. For example, office "10" and number "7" give
                // "10/" followed by the six-digit day, month and year, then "/7".
                if (!string.IsNullOrEmpty(office) && date != null && !string.IsNullOrEmpty(number))
                {
                    esad.Add(new XElement(NsCatRu + "DocumentID",
                        office + "/" + date.Value.ToString("ddMMyy", CultureInfo.InvariantCulture) + "/" + number));
                }
                // CustomsOffice is still written when the number or date is missing; Out skips it
                // only when the office itself is empty.
                esad.Add(Out(NsMain, "CustomsOffice", office));
                if (date != null)
                {
                    // The invariant culture keeps the digits and the Gregorian calendar regardless
                    // of the machine's culture settings.
                    esad.Add(new XElement(NsMain + "ExecutionDate", date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
                }
            }

            /// <summary>
            /// Returns null for a missing party; otherwise it writes the names first, then the
            /// optional flag, then the address.
            /// </summary>
            private XElement Party(XElement source, string name, XElement declarant)
            {
                if (source == null)
                {
                    return null;
                }
                var party = new XElement(NsMain + name,
                    Out(NsCatRu, "OrganizationName", Value(source, "SubjectName")),
                    Out(NsCatRu, "ShortName", Value(source, "SubjectBriefName")));

                // The party is the declarant when the declaration says so, or when both carry the
                // same taxpayer id.
                string equal = Value(source, "DeclarantEqualIndicator");
                // The taxpayer id is read even when the indicator already decides the result, so
                // it is always bound and never reported.
                string taxpayer = Value(source, "TaxpayerId");
                // The indicator counts only as "1" or as "true" in any letter case; "0", "false"
                // or a missing indicator leave the decision to the id comparison.
                bool isDeclarant = equal == "1" || string.Equals(equal, "true", StringComparison.OrdinalIgnoreCase);
                if (!isDeclarant && declarant != null)
                {
                    // Both ids must be present and equal after trimming. A consignor with
                    // TaxpayerId "123" and a declarant with "123" get the flag, while two empty
                    // ids do not.
                    isDeclarant = !string.IsNullOrEmpty(taxpayer) && taxpayer == Value(declarant, "TaxpayerId");
                }
                if (isDeclarant)
                {
                    party.Add(new XElement(NsMain + "DeclarantEqualFlag", "1"));
                }

                // Only country, region, city and street are copied. Other address tags such as
                // PostCode are template-only tags, so Report lists them as Unbound.
                XElement address = Take(source, "SubjectAddressDetails");
                if (address != null)
                {
                    party.Add(new XElement(NsCatRu + "SubjectAddressDetails",
                        Out(NsCatRu, "CountryCode", Value(address, "UnifiedCountryCode")),
                        Out(NsCatRu, "Region", Value(address, "RegionName")),
                        Out(NsCatRu, "City", Value(address, "CityName")),
                        Out(NsCatRu, "StreetHouse", Value(address, "StreetName"))));
                }
                return party;
            }

            private XElement Goods(XElement goods, List<XElement> itemDetails, ref int groupIndex)
            {
                // The item's ordinal becomes GoodsNumeric. The remaining values are added in a
                // fixed order, and each one is skipped when its source is empty.
                var result = new XElement(NsMain + "ESADout_CUGoods",
                    Out(NsCatESAD, "GoodsNumeric", Value(goods, "ConsignmentItemOrdinal")));
                // Each description element becomes its own output element in source order. These
                // do not go through Out, so an empty description is still written.
                foreach (XElement description in TakeAll(goods, "GoodsDescriptionText"))
                {
                    result.Add(new XElement(NsCatESAD + "GoodsDescription", description.Value));
                }
                result.Add(Out(NsCatESAD, "GrossWeightQuantity", Value(goods, "UnifiedGrossMassMeasure")));
                result.Add(Out(NsCatESAD, "NetWeightQuantity", Value(goods, "UnifiedNetMassMeasure")));
                result.Add(Out(NsCatESAD, "GoodsTNVEDCode", Value(goods, "CommodityCode")));
                result.Add(Out(NsCatESAD, "InvoicedCost", Value(goods, "CAValueAmount")));
                result.Add(Out(NsCatESAD, "CustomsCost", Value(goods, "CustomsValueAmount")));
                result.Add(Out(NsCatESAD, "StatisticalCost", Value(goods, "StatisticValueAmount")));
                // Take and Value return null for a null parent, so a chain like this one stays
                // null-safe when OriginCountryDetails is missing.
                result.Add(Out(NsCatESAD, "OriginCountryCode", Value(Take(goods, "OriginCountryDetails"), "CACountryCode")));

                // The quantity is taken from GoodsMeasure inside GoodsMeasureDetails; without
                // either element no SupplementaryGoodsQuantity is written.
                XElement measure = Take(Take(goods, "GoodsMeasureDetails"), "GoodsMeasure");
                if (measure != null)
                {
                    result.Add(new XElement(NsCatESAD + "SupplementaryGoodsQuantity",
                        new XElement(NsCatRu + "GoodsQuantity", measure.Value),
                        Out(NsCatRu, "MeasureUnitQualifierCode", (string)measure.Attribute("measurementUnitCode"))));
                }

                // The post-increment passes the current index to GoodsGroup and then advances the
                // shared counter for the next group.
                foreach (XElement group in TakeAll(goods, "GoodsItemGroupDetails"))
                {
                    result.Add(GoodsGroup(group, itemDetails, groupIndex++));
                }

                foreach (XElement auto in TakeAll(goods, "DTAutomobileDetails"))
                {
                    result.Add(new XElement(NsMain + "GoodsAutomobile",
                        Out(NsCatRu, "Mark", Value(auto, "ProductMarkName")),
                        Out(NsCatRu, "Model", Value(auto, "ProductModelName")),
                        Out(NsCatRu, "VINID", Value(auto, "VehicleId")),
                        Out(NsCatRu, "EngineID", Value(auto, "EngineId")),
                        Out(NsCatRu, "EngineVolumeQuanity", Value(auto, "EngineVolumeQuantity")),
                        Out(NsCatRu, "InvoicedCost", Value(auto, "CAValueAmount"))));
                }

                // The document date is copied as text, as in the source, and is not reformatted
                // the way ExecutionDate is.
                foreach (XElement document in TakeAll(goods, "PresentedDocDetails"))
                {
                    result.Add(new XElement(NsMain + "ESADout_CUPresentedDocument",
                        Out(NsCatRu, "PrDocumentName", Value(document, "DocName")),
                        Out(NsCatRu, "PrDocumentNumber", Value(document, "DocId")),
                        Out(NsCatRu, "PrDocumentDate", Value(document, "DocCreationDate")),
                        Out(NsCatESAD, "PresentedDocumentModeCode", Value(document, "DocKindCode"))));
                }

                // Each preceding document reads its own registry block and goods block. Missing
                // blocks yield nulls through Take, so the matching fields are simply left out.
                foreach (XElement preceding in TakeAll(goods, "PrecedingDocDetails"))
                {
                    XElement id = Take(preceding, "CustomsDocIdDetails");
                    XElement precedingGoods = Take(preceding, "PrecedingGoodsDetails");
                    XElement precedingMeasure = Take(Take(precedingGoods, "GoodsMeasureDetails"), "GoodsMeasure");
                    result.Add(new XElement(NsMain + "ESADout_CUPrecedingDocument",
                        Out(NsCatESAD, "LineNumber", Value(preceding, "LineId")),
                        Out(NsCatESAD, "PrecedingDocumentCustomsCode", Value(id, "CustomsOfficeCode")),
                        Out(NsCatESAD, "PrecedingDocumentDate", Value(id, "DocCreationDate")),
                        Out(NsCatESAD, "PrecedingDocumentNumber", Value(id, "CustomsDocumentId")),
                        Out(NsCatESAD, "PrecedingDocumentGoodsNumeric", Value(preceding, "ConsignmentItemOrdinal")),
                        Out(NsCatESAD, "PrecedingDocumentName", Value(preceding, "DocName")),
                        Out(NsCatESAD, "PrecedingDocumentModeCode", Value(preceding, "DocKindCode")),
                        Out(NsCatESAD, "PrcDocGoodsTNVEDCode", Value(precedingGoods, "CommodityCode")),
                        Out(NsCatESAD, "NetWeight", Value(precedingGoods, "UnifiedNetMassMeasure")),
                        precedingMeasure == null ? null : new XElement(NsCatESAD + "SupplementaryGoodsQuantity",
                            new XElement(NsCatRu + "GoodsQuantity", precedingMeasure.Value),
                            Out(NsCatRu, "MeasureUnitQualifierCode", (string)precedingMeasure.Attribute("measurementUnitCode")))));
                }

                // The rate and its kind are read from DutyTaxFeeRateDetails when that block
                // exists, and otherwise directly from the payment element.
                foreach (XElement payment in TakeAll(goods, "CustomsPaymentDetails"))
                {
                    XElement amount = Take(payment, "CAPaymentNAmount");
                    XElement rate = Take(payment, "DutyTaxFeeRateDetails");
                    result.Add(new XElement(NsMain + "ESADout_CUCustomsPaymentCalculation",
                        Out(NsCatESAD, "PaymentModeCode", Value(payment, "CustomsTaxModeCode")),
                        Out(NsCatESAD, "PaymentAmount", amount?.Value),
                        Out(NsCatESAD, "Rate", Value(rate ?? payment, "DutyTaxFeeRateValue")),
                        Out(NsCatESAD, "RateTypeCode", Value(rate ?? payment, "DutyTaxFeeRateKindCode")),
                        Out(NsCatESAD, "PaymentCode", Value(payment, "CustomsTaxPaymentFeatureCode"))));
                }

                return result;
            }

            /// <summary>
            /// One group of goods of graph 31. The n-th group of the declaration takes the n-th
            /// NTIN/GTIN record of the wrapper.
            /// </summary>
            private XElement GoodsGroup(XElement group, List<XElement> itemDetails, int groupIndex)
            {
                // Every field goes through Out, so an absent manufacturer or mark adds nothing to
                // the group information.
                var information = new XElement(NsCatESAD + "GoodsGroupInformation",
                    Out(NsCatESAD, "Manufacturer", Value(Take(group, "ManufacturerDetails"), "SubjectName")),
                    Out(NsCatESAD, "TradeMark", Value(group, "TradeMarkName")),
                    Out(NsCatESAD, "GoodsMark", Value(group, "ProductMarkName")),
                    Out(NsCatESAD, "GoodsModel", Value(group, "ProductModelName")),
                    Out(NsCatESAD, "GoodsMarking", Value(group, "ProductId")),
                    Out(NsCatESAD, "SerialNumber", Value(group, "ProductInstanceId")),
                    Out(NsCatESAD, "GoodsStandard", Value(group, "StandardName")),
                    Out(NsCatESAD, "GoodsSort", Value(group, "ProductSortName")),
                    Out(NsCatESAD, "DateIssue", Value(group, "ManufactureDate")));

                // Groups beyond the number of records get no Ntin or Gtin. With three groups and
                // two records, the third group has neither.
                if (groupIndex < itemDetails.Count)
                {
                    XElement details = itemDetails[groupIndex];
                    information.Add(Out(NsCatESAD, "Ntin", Value(details, "Ntincode")));
                    information.Add(Out(NsCatESAD, "Gtin", Value(details, "Gtincode")));
                }

                // A measure inside GoodsMeasureDetails is preferred, and a GoodsMeasure directly
                // under the group is used only when there is none.
                XElement measure = Take(Take(group, "GoodsMeasureDetails"), "GoodsMeasure") ?? Take(group, "GoodsMeasure");
                if (measure != null)
                {
                    information.Add(new XElement(NsCatESAD + "GoodsGroupQuantity",
                        new XElement(NsCatRu + "GoodsQuantity", measure.Value),
                        Out(NsCatRu, "MeasureUnitQualifierName", Value(group, "MeasureUnitAbbreviationCode")),
                        Out(NsCatRu, "MeasureUnitQualifierCode", (string)measure.Attribute("measurementUnitCode"))));
                }

                // Only the group's first GoodsDescriptionText is used, whereas a goods item copies
                // all of its descriptions.
                return new XElement(NsCatESAD + "GoodsGroupDescription",
                    Out(NsCatESAD, "GoodsDescription", Value(group, "GoodsDescriptionText")),
                    information);
            }

            /// <summary>
            /// Returns the first direct child with the given local name in any namespace, and marks
            /// it bound so Report skips it.
            /// </summary>
            private XElement Take(XElement parent, string localName)
            {
                if (parent == null)
                {
                    return null;
                }
                XElement element = parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
                if (element != null)
                {
                    Bind(element);
                }
                return element;
            }

            /// <summary>
            /// All matching direct children in document order, each marked bound. A null parent
            /// gives an empty list, so callers can loop without a null check.
            /// </summary>
            private List<XElement> TakeAll(XElement parent, string localName)
            {
                if (parent == null)
                {
                    return new List<XElement>();
                }
                List<XElement> elements = parent.Elements().Where(e => e.Name.LocalName == localName).ToList();
                elements.ForEach(Bind);
                return elements;
            }

            /// <summary>
            /// The element is bound even when it has child elements and null is returned for it. A
            /// leaf such as "&lt;CAValueAmount currencyCode=\"KZT\"&gt; 12.5
            /// &lt;/CAValueAmount&gt;" gives "12.5".
            /// </summary>
            private string Value(XElement parent, string localName)
            {
                XElement element = Take(parent, localName);
                return element == null || element.HasElements ? null : element.Value.Trim();
            }

            /// <summary>
            /// Records the instance for Report and adds its prefixed tag to the known tags.
            /// </summary>
            private void Bind(XElement element)
            {
                bound.Add(element);
                knownTags.Add(QualifiedName(element));
            }

            /// <summary>
            /// Lists, under the declaration, every tag no value was taken from: unknown tags as
            /// unrecognised, template tags as unbound. Repeats of one path are counted once.
            /// </summary>
            public void Report(XElement element, string path)
            {
                // Recursive walk over the direct children, where path is the parent's path built
                // from local names.
                foreach (XElement child in element.Elements())
                {
                    string childPath = path + "/" + child.Name.LocalName;
                    // When the element has another sibling of the same full name, every one of
                    // them gets the same "[*]" path. ConversionReport.Add then counts them in a
                    // single issue, for example three GDGoodsItemDetails under
                    // ".../GDGoodsShipmentDetails/GDGoodsItemDetails[*]".
                    if (element.Elements(child.Name).Skip(1).Any())
                    {
                        childPath += "[*]";
                    }
                    string name = QualifiedName(child);

                    // A bound or known container is walked into. An unknown one becomes a single
                    // Unrecognized issue with its shortened text, and its contents are not listed
                    // separately.
                    if (child.HasElements)
                    {
                        if (bound.Contains(child) || knownTags.Contains(name))
                        {
                            Report(child, childPath);
                        }
                        else
                        {
                            report.Add(ConversionIssueKind.Unrecognized, name, childPath, Shorten(child.Value), null);
                        }
                        continue;
                    }

                    // Leaves that a value was read from are not reported.
                    if (bound.Contains(child))
                    {
                        continue;
                    }
                    if (knownTags.Contains(name))
                    {
                        // The comment stays null when the tag is known only because it was bound
                        // at another place and is not a template-only tag.
                        string comment;
                        TemplateOnlyTags.TryGetValue(name, out comment);
                        report.Add(ConversionIssueKind.Unbound, name, childPath, child.Value, comment);
                    }
                    else
                    {
                        report.Add(ConversionIssueKind.Unrecognized, name, childPath, child.Value, null);
                    }
                }
            }

            /// <summary>
            /// Keeps the first 100 characters and adds "...", so a 150-character value becomes 103
            /// characters long.
            /// </summary>
            private static string Shorten(string value)
            {
                return value.Length > 100 ? value.Substring(0, 100) + "..." : value;
            }
        }

        /// <summary>
        /// The prefix the EEC schemas give the element's namespace, then its local name.
        /// </summary>
        private static string QualifiedName(XElement element)
        {
            // The CA checks must come first because a namespace containing
            // ":CA:ComplexDataObjects" also contains ":ComplexDataObjects" and would otherwise get
            // "ccdo" instead of "cacdo".
            string ns = element.Name.NamespaceName;
            string prefix;
            if (ns.Contains(":CA:ComplexDataObjects"))
            {
                prefix = "cacdo";
            }
            else if (ns.Contains(":CA:SimpleDataObjects"))
            {
                prefix = "casdo";
            }
            else if (ns.Contains(":ComplexDataObjects"))
            {
                prefix = "ccdo";
            }
            else if (ns.Contains(":SimpleDataObjects"))
            {
                prefix = "csdo";
            }
            else
            {
                // For any other namespace, the prefix declared for it in the source document is
                // used. An element with no namespace, or one whose namespace has no prefix
                // declared, is reported by its bare local name.
                prefix = string.IsNullOrEmpty(ns) ? null : element.GetPrefixOfNamespace(element.Name.Namespace);
            }
            return string.IsNullOrEmpty(prefix) ? element.Name.LocalName : prefix + ":" + element.Name.LocalName;
        }

        private static XElement Out(XNamespace ns, string name, string value)
        {
            // Both null and "" give no element. Value trims its text, so a whitespace-only source
            // value also ends up omitted.
            return string.IsNullOrEmpty(value) ? null : new XElement(ns + name, value);
        }

        private static DateTime? ParseDate(string text)
        {
            // A missing date gives null, and ParseDate is then not attempted.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            DateTimeOffset value;
            // The invariant culture accepts date-only and date-time texts, with or without an
            // offset. Date keeps the calendar day as written in the text and does not convert it
            // to local time.
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return value.Date;
            }
            return null;
        }
    }
}
