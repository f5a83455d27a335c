/*
 * Builds an ESADout_CU XML document from a declaration-module document that is either read from a
 * file, as plain XML or inside a zip, or passed in directly. The header takes office, date, number
 * and regime from the root's gA and Regime elements. The goods shipment gets the consignor,
 * consignee and declarant, the contract currency terms and one goods element per Goodys item, each
 * filled from that item's graphs with groups, vehicle data, documents, payments and marking added
 * in that order. Values go through Out, so an absent or empty value produces no element, and dates
 * and numbers are normalized by Date and Number on the way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.Domain.XD3;
using Ionic.Zip;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Turns a file of the declaration module (XD3) into the electronic copy layout ESADout_CU
    /// 5.0.7, so it is loaded by <see cref="SbuhLoader"/> like an accountant report.
    /// </summary>
    public static class TransformXD3ToElCopy
    {
        /// <summary>
        /// The namespaces are taken from SbuhLoader, so every name written here is built from the
        /// namespaces it declares.
        /// </summary>
        private static readonly XNamespace NsMain = SbuhLoader.NsMain;
        private static readonly XNamespace NsCatRu = SbuhLoader.NsCatRu;
        private static readonly XNamespace NsCatESAD = SbuhLoader.NsCatESAD;

        /// <summary>
        /// Reads the XD3 file (the zip the declaration module writes, or its plain XML) and
        /// transforms it.
        /// </summary>
        public static XDocument Transform(string path)
        {
            // A missing file is reported as FileNotFoundException before any format check.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not exists.", path);
            }

            // A file that is not a zip is read as the XML itself.
            if (!ZipFile.IsZipFile(path))
            {
                return Transform(XDocument.Load(path));
            }

            using (ZipFile zip = ZipFile.Read(path))
            {
                // A zip is accepted only with the comment "compressed xd3" and an entry named xd3;
                // any other archive throws.
                if (zip.Comment != "compressed xd3" || !zip.ContainsEntry("xd3"))
                {
                    throw new Exception("Unknown archive format.");
                }
                // The entry stream is open only while XDocument.Load reads it, and the zip is
                // closed once the transform has returned.
                using (Stream stream = zip["xd3"].OpenReader())
                {
                    return Transform(XDocument.Load(stream));
                }
            }
        }

        public static XDocument Transform(XDocument xd3)
        {
            // A document without a root is rejected like a null one, since every value is read
            // from the root.
            if (xd3 == null || xd3.Root == null)
            {
                throw new ArgumentNullException(nameof(xd3));
            }
            XElement root = xd3.Root;

            // The xmlns attributes give the output namespaces the prefixes cat_ru and catESAD_cu.
            var esad = new XElement(NsMain + "ESADout_CU",
                new XAttribute(XNamespace.Xmlns + "cat_ru", NsCatRu.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "catESAD_cu", NsCatESAD.NamespaceName),
                new XAttribute("DocumentModeID", "1006107E"));

            XElement ga = root.Element("gA");
            string office = (string)ga?.Element("TO");
            string dateText = (string)ga?.Element("Date");
            string number = (string)ga?.Element("Num");
            DateTime? date = SbuhLoader.ParseDate(Date(dateText));
            // DocumentID needs office, a parsed date and number together, written as
            // office/ddMMyy/number.
            if (!string.IsNullOrEmpty(office) && date != null && !string.IsNullOrEmpty(number))
            {
                esad.Add(new XElement(NsCatRu + "DocumentID",
                    office + "/" + date.Value.ToString("ddMMyy", CultureInfo.InvariantCulture) + "/" + number));
            }
            // Out returns null for a missing value, and XElement ignores null content, so the
            // element is simply left out.
            esad.Add(Out(NsMain, "CustomsOffice", office));
            // ExecutionDate uses the same parsed date as DocumentID and is skipped when the date
            // did not parse.
            if (date != null)
            {
                esad.Add(new XElement(NsMain + "ExecutionDate", date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
            }
            XElement regime = root.Element("Regime");
            esad.Add(Out(NsMain, "CustomsProcedure", (string)regime?.Element("DirectionName")));
            esad.Add(Out(NsMain, "CustomsModeCode", (string)regime?.Element("RegimeCode")));

            var shipment = new XElement(NsMain + "ESADout_CUGoodsShipment",
                Party(root.Element("g2"), "ESADout_CUConsignor"),
                Party(root.Element("g8"), "ESADout_CUConsignee"),
                Party(root.Element("g14"), "ESADout_CUDeclarant"));
            esad.Add(shipment);

            string currency = (string)root.Element("g22")?.Element("Currency")?.Element("Code");
            string rate = (string)root.Element("g23");
            string total = (string)root.Element("g22")?.Element("Count");
            // Contract terms are written when currency or rate is present; a total alone does not
            // create them.
            if (!string.IsNullOrEmpty(currency) || !string.IsNullOrEmpty(rate))
            {
                shipment.Add(new XElement(NsMain + "ESADout_CUMainContractTerms",
                    Out(NsCatESAD, "ContractCurrencyCode", currency),
                    Out(NsCatESAD, "ContractCurrencyRate", Number(rate)),
                    Out(NsCatESAD, "TotalInvoiceAmount", Number(total))));
            }

            // A missing Goodys element gives a shipment without goods rather than an error.
            foreach (XElement goody in root.Element("Goodys")?.Elements("Item") ?? Enumerable.Empty<XElement>())
            {
                shipment.Add(Goods(goody));
            }

            return new XDocument(new XDeclaration("1.0", "utf-8", null), esad);
        }

        private static XElement Goods(XElement element)
        {
            // GoodsNumeric is left out when the goods number is null.
            var goody = new XD3Goody(element, false, null);
            var goods = new XElement(NsMain + "ESADout_CUGoods",
                Out(NsCatESAD, "GoodsNumeric", goody.GetGoodyNum()?.ToString(CultureInfo.InvariantCulture)));

            XD3G31 g31 = goody.GetG31();
            XElement g31Element = element.Element("g31");
            // The description comes only from a parsed graph 31; without it no GoodsDescription is
            // written.
            string commercialName = g31 == null ? null : g31.GetCommercialName();
            goods.Add(Out(NsCatESAD, "GoodsDescription", commercialName));
            // Weights and costs pass through Number, so they carry an invariant decimal point.
            goods.Add(Out(NsCatESAD, "GrossWeightQuantity", Number((string)element.Element("g35"))));
            goods.Add(Out(NsCatESAD, "NetWeightQuantity", Number((string)element.Element("g38"))));
            goods.Add(Out(NsCatESAD, "GoodsTNVEDCode", goody.GetG33()));
            goods.Add(Out(NsCatESAD, "InvoicedCost", Number((string)element.Element("g42")?.Element("Count"))));
            goods.Add(Out(NsCatESAD, "CustomsCost", Number((string)element.Element("g45"))));
            goods.Add(Out(NsCatESAD, "StatisticalCost", Number((string)element.Element("g46"))));
            XD3G34 g34 = goody.GetG34();
            goods.Add(Out(NsCatESAD, "OriginCountryCode", g34?.GetCode()));
            goods.Add(Out(NsCatESAD, "OriginCountryName", g34?.GetName()));

            XD3G41 g41 = goody.GetG41();
            // Supplementary quantity is written only when a count exists; its unit name and code
            // are optional.
            if (g41 != null && g41.GetG41Count() != null)
            {
                XElement g41Name = element.Element("g41").Element("Name");
                goods.Add(new XElement(NsCatESAD + "SupplementaryGoodsQuantity",
                    new XElement(NsCatRu + "GoodsQuantity", g41.GetG41Count().Value.ToString(CultureInfo.InvariantCulture)),
                    Out(NsCatRu, "MeasureUnitQualifierName", (string)g41Name?.Element("ShortName")),
                    Out(NsCatRu, "MeasureUnitQualifierCode", g41.GetUnitCode())));
            }

            // The vehicle flag decides where engine volume goes: into a GoodsAutomobile element
            // per item for vehicles, otherwise into each group's information.
            bool isAuto = g31 != null && g31.IsAuto();
            List<XElement> items = g31Element?.Element("GoodsGroupDescription")?.Element("List")?.Elements("Item").ToList()
                ?? new List<XElement>();
            // Every graph-31 item first becomes a group; for vehicles the same items are then
            // repeated as GoodsAutomobile elements after all groups.
            foreach (XElement item in items)
            {
                goods.Add(GoodsGroup(item, isAuto));
            }
            if (isAuto)
            {
                foreach (XElement item in items)
                {
                    goods.Add(new XElement(NsMain + "GoodsAutomobile",
                        Out(NsCatRu, "Mark", (string)item.Element("GoodsMark")),
                        Out(NsCatRu, "Model", (string)item.Element("GoodsModel")),
                        Out(NsCatRu, "VINID", (string)item.Element("VIN")),
                        Out(NsCatRu, "EngineID", (string)item.Element("EngineId")),
                        Out(NsCatRu, "EngineVolumeQuanity", EngineVolume(item))));
                }
            }

            // Each graph-44 item becomes a presented document; its date goes through Date, which
            // throws on a date not in the module's form.
            foreach (XElement g44 in element.Element("g44")?.Element("List")?.Elements("Item") ?? Enumerable.Empty<XElement>())
            {
                goods.Add(new XElement(NsMain + "ESADout_CUPresentedDocument",
                    Out(NsCatRu, "PrDocumentNumber", (string)g44.Element("DocumentNum")),
                    Out(NsCatRu, "PrDocumentDate", Date((string)g44.Element("DocumentDate"))),
                    Out(NsCatESAD, "PresentedDocumentModeCode", (string)g44.Element("DocumentCode"))));
            }

            // Each graph-40 item becomes a preceding document, with its net weight normalized by
            // Number.
            foreach (XElement g40 in element.Element("g40")?.Element("List")?.Elements("Item") ?? Enumerable.Empty<XElement>())
            {
                goods.Add(new XElement(NsMain + "ESADout_CUPrecedingDocument",
                    Out(NsCatESAD, "PrecedingDocumentCustomsCode", (string)g40.Element("CodeCustom")),
                    Out(NsCatESAD, "PrecedingDocumentDate", Date((string)g40.Element("DocDate"))),
                    Out(NsCatESAD, "PrecedingDocumentNumber", (string)g40.Element("DocNumber")),
                    Out(NsCatESAD, "PrecedingDocumentGoodsNumeric", (string)g40.Element("GoodNumber")),
                    Out(NsCatESAD, "PrcDocGoodsTNVEDCode", (string)g40.Element("TNVEDCode")),
                    Out(NsCatESAD, "NetWeight", Number((string)g40.Element("NetWeight")))));
            }

            // PaymentAmount is written for every payment, while mode, rate and code appear only
            // when present.
            foreach (XD3G47Item g47 in goody.GetG47())
            {
                goods.Add(new XElement(NsMain + "ESADout_CUCustomsPaymentCalculation",
                    Out(NsCatESAD, "PaymentModeCode", g47.PaymentModeCode),
                    new XElement(NsCatESAD + "PaymentAmount", g47.PaymentAmount.ToString(CultureInfo.InvariantCulture)),
                    Out(NsCatESAD, "Rate", g47.RateDisplayed),
                    Out(NsCatESAD, "PaymentCode", g47.PaymentCode)));
            }

            // A Marking on the item wins over one inside graph 31; it is copied, so the source
            // document keeps its own element.
            XElement marking = element.Element("Marking") ?? g31Element?.Element("Marking");
            if (marking != null)
            {
                goods.Add(new XElement(marking));
            }

            return goods;
        }

        /// <summary>
        /// One item of graph 31 as a group: its description, producer, marks, quantity, engine
        /// volume (when the goods are not vehicles) and the specification data of the program.
        /// </summary>
        private static XElement GoodsGroup(XElement item, bool isAuto)
        {
            // Each absent value among these is left out, keeping only the data the item has.
            var information = new XElement(NsCatESAD + "GoodsGroupInformation",
                Out(NsCatESAD, "Manufacturer", (string)item.Element("Manufacturer")),
                Out(NsCatESAD, "TradeMark", (string)item.Element("TradeMark")),
                Out(NsCatESAD, "GoodsMark", (string)item.Element("GoodsMark")),
                Out(NsCatESAD, "GoodsModel", (string)item.Element("GoodsModel")),
                Out(NsCatESAD, "GoodsMarking", (string)item.Element("GoodsMarking")),
                Out(NsCatESAD, "SerialNumber", (string)item.Element("SerialNumber")),
                Out(NsCatESAD, "GoodsStandard", (string)item.Element("GoodsStandard")),
                Out(NsCatESAD, "GoodsSort", (string)item.Element("GoodsSort")),
                Out(NsCatESAD, "WoodSortiment", (string)item.Element("WoodSortiment")),
                Out(NsCatESAD, "WoodKind", (string)item.Element("WoodKind")),
                Out(NsCatESAD, "Dimensions", (string)item.Element("Dimensions")),
                Out(NsCatESAD, "DateIssue", Date((string)item.Element("DateVyp"))));

            // For vehicles the engine volume is written in GoodsAutomobile instead, so it does not
            // appear twice.
            if (!isAuto)
            {
                information.Add(Out(NsCatESAD, "EngineVolumeQuanity", EngineVolume(item)));
            }

            string quantity = (string)item.Element("Quantity");
            // The quantity group is written only when a quantity is present; its unit name and
            // code come from the Unit element.
            if (!string.IsNullOrEmpty(quantity))
            {
                information.Add(new XElement(NsCatESAD + "GoodsGroupQuantity",
                    new XElement(NsCatRu + "GoodsQuantity", Number(quantity)),
                    Out(NsCatRu, "MeasureUnitQualifierName", (string)item.Element("Unit")?.Element("ShortName")),
                    Out(NsCatRu, "MeasureUnitQualifierCode", (string)item.Element("Unit")?.Element("Code"))));
            }

            // Only the first tag Item named SpecificationData is used, and its value is attached
            // as a processing instruction with that name instead of an element.
            XElement specificationData = item.Element("DalretroSecretTags")?.Elements("Item")
                .FirstOrDefault(i => (string)i.Element("Name") == "SpecificationData");
            string data = (string)specificationData?.Element("Value");
            if (!string.IsNullOrEmpty(data))
            {
                information.Add(new XProcessingInstruction("SpecificationData", data));
            }

            return new XElement(NsCatESAD + "GoodsGroupDescription",
                Out(NsCatESAD, "GoodsDescription", (string)item.Element("GoodsName")),
                information);
        }

        /// <summary>
        /// The engine volume: the older EngineVolume element wins over the one among the
        /// additions.
        /// </summary>
        private static string EngineVolume(XElement item)
        {
            // A whitespace-only value counts as missing, and a found value is trimmed.
            string legacy = (string)item.Element("EngineVolume");
            if (!string.IsNullOrWhiteSpace(legacy))
            {
                return legacy.Trim();
            }
            // Used only when the older element is missing; blank also gives null.
            string measure = (string)item.Element("GoodsGroupInformation_r2_Additons")?.Element("EngineVolumeMeasure");
            return string.IsNullOrWhiteSpace(measure) ? null : measure.Trim();
        }

        /// <summary>
        /// A date of the declaration module as yyyy-MM-dd. The module writes the time with or
        /// without milliseconds after a colon (2026-05-08T00:00:00:000).
        /// </summary>
        private static string Date(string value)
        {
            // Blank input gives null, so Out drops the element.
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            string date = value.Trim();
            // Everything from T on, the time with or without milliseconds, is cut off, leaving the
            // date part.
            int t = date.IndexOf('T');
            if (t >= 0)
            {
                date = date.Substring(0, t);
            }
            // The pattern yyyy-M-d accepts months and days with one or two digits and writes them
            // with two; a date part of any other form throws FormatException.
            return DateTime.ParseExact(date, "yyyy-M-d", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static XElement Party(XElement element, string name)
        {
            // A missing party gives null, so the shipment simply lacks that party.
            if (element == null)
            {
                return null;
            }
            return new XElement(NsMain + name,
                Out(NsCatRu, "OrganizationName", (string)element.Element("OrganizationName")),
                Out(NsCatRu, "ShortName", (string)element.Element("ShortName")));
        }

        /// <summary>
        /// A number of the declaration module written with an invariant decimal point; a value
        /// that is no number goes over as it is, for the loader to report.
        /// </summary>
        private static string Number(string value)
        {
            // Blank input gives null, so Out drops the element.
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            decimal number;
            // Parsed with NumberStyles.Any in the invariant culture: " 12.50 " becomes "12.50", as
            // decimal keeps its scale; text that does not parse, such as "n/a", is returned
            // unchanged.
            return decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number)
                ? number.ToString(CultureInfo.InvariantCulture)
                : value;
        }

        private static XElement Out(XNamespace ns, string name, string value)
        {
            // An empty string counts as missing, just like null.
            return string.IsNullOrEmpty(value) ? null : new XElement(ns + name, value);
        }
    }
}
