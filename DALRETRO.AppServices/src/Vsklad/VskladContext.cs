/*
 * Classifies broker files by extension, reads the registration data (customs office, date, number,
 * correction, procedure, parties) out of an XML declaration, and saves an electronic copy as a
 * warehouse document. GetDTInfo looks at the root element name and reads either an electronic copy
 * itself or a declaration-module file through GetXD3Info; both fill a DTInfo with the same fields.
 * SaveSbuh loads the document through SbuhLoader with the current user's settings, stamps the
 * confirmed registry number on it, and hands it to VskladDataContext after deleting any stored
 * document with the same number. The remaining helpers count products by type, walk a product's
 * parent chain and swap look-alike Cyrillic letters for Latin ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Domain.Settings;
using DALRETRO.Info;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Broker files of the warehouse: which kind a file is, its registration data, and loading
    /// and saving the document read from it.
    /// </summary>
    public static partial class VskladContext
    {
        /// <summary>
        /// The namespaces are taken from SbuhLoader so that element lookups here resolve the same
        /// qualified names the loader uses for the same files.
        /// </summary>
        private static readonly XNamespace NsMain = SbuhLoader.NsMain;
        private static readonly XNamespace NsCatRu = SbuhLoader.NsCatRu;
        private static readonly XNamespace NsCatESAD = SbuhLoader.NsCatESAD;

        /// <summary>
        /// The name is trimmed and its extension lower-cased before matching, so "A.XD3 " gives
        /// Xd3. A name with no extension gives an empty string and falls to Unsupported. ".spec"
        /// gives None, the same as a blank name, not Unsupported.
        /// </summary>
        public static BrokerFileExtension GetBrokerFileExtension(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return BrokerFileExtension.None;
            }

            switch (Path.GetExtension(fileName.Trim()).ToLowerInvariant())
            {
                case ".xd3":
                    return BrokerFileExtension.Xd3;
                case ".xml":
                    return BrokerFileExtension.Xml;
                case ".sbuh":
                    return BrokerFileExtension.Sbuh;
                case ".xc3":
                    return BrokerFileExtension.Xc3;
                case ".spec":
                    return BrokerFileExtension.None;
                default:
                    return BrokerFileExtension.Unsupported;
            }
        }

        public static XDocument LoadXDocumentFromFile(string fileName)
        {
            // Checking first makes a missing path fail with a FileNotFoundException that carries
            // the file name, before XDocument.Load is called.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Файл не найден.", fileName);
            }
            return XDocument.Load(fileName);
        }

        /// <summary>
        /// Registration data of an electronic copy (ESADout_CU or KDTout_CU) or of a file of the
        /// declaration module (root "Root"); null for any other document.
        /// </summary>
        public static DTInfo GetDTInfo(XDocument xdoc)
        {
            if (xdoc == null || xdoc.Root == null)
            {
                return null;
            }

            XElement root = xdoc.Root;
            string rootName = root.Name.LocalName;
            // The root name is compared case-insensitively; a root named "Root" marks a
            // declaration-module file, which has its own unqualified layout and is read by
            // GetXD3Info.
            if (string.Equals(rootName, "Root", StringComparison.OrdinalIgnoreCase))
            {
                return GetXD3Info(root);
            }
            if (!string.Equals(rootName, "ESADout_CU", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(rootName, "KDTout_CU", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var info = new DTInfo();
            // Elements are looked up in the root's own namespace, and in SbuhLoader's main
            // namespace when the root has none.
            XNamespace ns = root.Name.Namespace == XNamespace.None ? NsMain : root.Name.Namespace;

            // GTDID is found by local name alone, so it matches whatever namespace or prefix the
            // file gives it.
            XElement gtdId = root.Elements().FirstOrDefault(e => e.Name.LocalName == "GTDID");
            string documentId = (string)root.Element(NsCatRu + "DocumentID");
            // The registry number comes from the first source present: the GTDID element, then a
            // DocumentID of exactly three '/'-separated parts (office/ddMMyy/number, each part
            // trimmed), then the CustomsOffice and ExecutionDate elements. A missing registration
            // date in GTDID gives DateTime.MinValue.
            if (gtdId != null)
            {
                info.GtdRegistryNumber1 = (string)gtdId.Elements().FirstOrDefault(e => e.Name.LocalName == "CustomsCode") ?? string.Empty;
                DateTime? date = SbuhLoader.ParseDate((string)gtdId.Elements().FirstOrDefault(e => e.Name.LocalName == "RegistrationDate"));
                info.GtdRegistryNumber2 = date ?? DateTime.MinValue;
                info.GtdRegistryNumber3 = (string)gtdId.Elements().FirstOrDefault(e => e.Name.LocalName == "GTDNumber") ?? string.Empty;
            }
            else if (documentId != null && documentId.Split('/').Length == 3)
            {
                string[] parts = documentId.Split('/');
                info.GtdRegistryNumber1 = parts[0].Trim();
                DateTime date;
                // A date part that is not exactly six digits in ddMMyy order leaves
                // GtdRegistryNumber2 untouched, while the office and number parts are still taken.
                if (DateTime.TryParseExact(parts[1].Trim(), "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    info.GtdRegistryNumber2 = date;
                }
                info.GtdRegistryNumber3 = parts[2].Trim();
            }
            else
            {
                // This last source has no number element, so only the office and date are set and
                // GtdRegistryNumber3 is left as it was.
                info.GtdRegistryNumber1 = (string)root.Element(ns + "CustomsOffice") ?? string.Empty;
                info.GtdRegistryNumber2 = SbuhLoader.ParseDate((string)root.Element(ns + "ExecutionDate")) ?? DateTime.MinValue;
            }
            info.CorrectionNumber = (string)root.Element(ns + "CorrectionNumber") ?? string.Empty;

            // Procedure "ИМ" with mode "40" gives DocumentType 1 and Proc "ИМ-40"; with no mode,
            // Proc is the procedure alone.
            string procedure = (string)root.Element(ns + "CustomsProcedure") ?? string.Empty;
            string mode = (string)root.Element(ns + "CustomsModeCode") ?? string.Empty;
            info.DocumentType = GetDocumentType(procedure);
            info.Proc = string.IsNullOrEmpty(mode) ? procedure : procedure + "-" + mode;

            // Either element name is accepted, depending on whether the root is an ESADout_CU or a
            // KDTout_CU document. Without one of them the cost, currency and parties are not set.
            XElement shipment = root.Element(ns + "ESADout_CUGoodsShipment") ?? root.Element(ns + "KDTout_CUGoodsShipment");
            if (shipment != null)
            {
                info.TotalCustomsCost = SbuhLoader.ParseDecimal((string)shipment.Element(NsCatESAD + "TotalCustCost"));
                // The contract terms are matched by the end of their local name. With no such
                // element, or no currency code in it, Currency stays null, not empty.
                info.Currency = (string)shipment.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("MainContractTerms"))
                    ?.Element(NsCatESAD + "ContractCurrencyCode");
                // The declarant is read with a null fallback so its own flag is ignored. A missing
                // declarant gives "", so a consignor or consignee flagged as the declarant then
                // gets "".
                string declarant = PartyName(shipment.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("_CUDeclarant")), null);
                info.Consignor = PartyName(shipment.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("_CUConsignor")), declarant);
                info.Consignee = PartyName(shipment.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("_CUConsignee")), declarant);
            }
            return info;
        }

        /// <summary>
        /// Name of a party; a party marked as the declarant takes the declarant's name.
        /// </summary>
        private static string PartyName(XElement party, string declarant)
        {
            if (party == null)
            {
                return string.Empty;
            }
            XElement equal = party.Elements().FirstOrDefault(e => e.Name.LocalName == "DeclarantEqualFlag");
            // Only the texts "1" and "true" count as set. The fallback applies only when a
            // declarant name was passed, so the declarant's own call never returns its fallback.
            if (equal != null && (equal.Value == "1" || equal.Value == "true") && declarant != null)
            {
                return declarant;
            }
            // Only a missing OrganizationName falls back to ShortName; an empty one is returned as
            // it is.
            return (string)party.Element(NsCatRu + "OrganizationName") ?? (string)party.Element(NsCatRu + "ShortName") ?? string.Empty;
        }

        /// <summary>
        /// The registration of a file of the declaration module: graph A (office, date, number),
        /// the direction, the consignor (graph 2) and the consignee (graph 8).
        /// </summary>
        private static DTInfo GetXD3Info(XElement root)
        {
            var info = new DTInfo();
            // The module file uses unqualified element names: gA for graph A, Regime for the
            // direction and regime code, g2 and g8 for the parties.
            XElement ga = root.Element("gA");
            if (ga != null)
            {
                info.GtdRegistryNumber1 = (string)ga.Element("TO") ?? string.Empty;
                string date = (string)ga.Element("Date");
                // An empty or missing date leaves GtdRegistryNumber2 untouched instead of passing
                // an empty string to the XD3 date parser.
                if (!string.IsNullOrEmpty(date))
                {
                    info.GtdRegistryNumber2 = Domain.XD3.XD3Helper.ParseDateFromXD3(date);
                }
                info.GtdRegistryNumber3 = (string)ga.Element("Num") ?? string.Empty;
            }
            XElement regime = root.Element("Regime");
            string direction = (string)regime?.Element("DirectionName") ?? string.Empty;
            string code = (string)regime?.Element("RegimeCode") ?? string.Empty;
            info.DocumentType = GetDocumentType(direction);
            // Direction "ЭК" with regime code "10" gives Proc "ЭК-10" and DocumentType 2.
            info.Proc = string.IsNullOrEmpty(code) ? direction : direction + "-" + code;
            info.Consignor = OrganizationName(root.Element("g2"));
            info.Consignee = OrganizationName(root.Element("g8"));
            // Module files carry no correction number, so it is set to empty, which the database
            // lookup treats like a null one.
            info.CorrectionNumber = string.Empty;
            return info;
        }

        private static string OrganizationName(XElement element)
        {
            if (element == null)
            {
                return string.Empty;
            }
            string name = (string)element.Element("OrganizationName");
            // Unlike PartyName, an empty OrganizationName also falls back to ShortName.
            return string.IsNullOrEmpty(name) ? (string)element.Element("ShortName") ?? string.Empty : name;
        }

        /// <summary>
        /// 1 for import (ИМ), 2 for export (ЭК), 0 otherwise.
        /// </summary>
        private static int GetDocumentType(string direction)
        {
            // The text is trimmed and upper-cased, and both Cyrillic and Latin spellings are
            // accepted, so " им " and "im" both give 1. Null gives 0.
            switch ((direction ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "ИМ":
                case "IM":
                    return 1;
                case "ЭК":
                case "EK":
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The procedure written out: "ИМ" becomes "Импорт", "ЭК" "Экспорт".
        /// </summary>
        public static string GetFullDirection(string direction)
        {
            switch (GetDocumentType(direction))
            {
                case 1:
                    return "Импорт";
                case 2:
                    return "Экспорт";
                default:
                    // Anything that is neither import nor export is returned unchanged, and null
                    // becomes an empty string.
                    return direction ?? string.Empty;
            }
        }

        /// <summary>
        /// A declaration date later than today or before 2000 is not valid.
        /// </summary>
        public static bool IsValidDateDT(DateTime? date)
        {
            // Only the date part is compared, against the local current day, so a value later
            // today still counts as valid; null is not valid.
            return date.HasValue && date.Value.Date <= DateTime.Today && date.Value.Year >= 2000;
        }

        /// <summary>
        /// Loads an electronic copy with the user's settings, gives it the registry number the
        /// user confirmed, replaces a document with the same number and saves it.
        /// </summary>
        public static Document SaveSbuh(string gtdRegistryNumber1, DateTime gtdRegistryNumber2, string gtdRegistryNumber3,
            string correctionNumber, XDocument xdoc, string bin, FileImportResult importResult)
        {
            // The settings are read at each call, so a change the user makes takes effect on the
            // next save.
            VskladSettings settings = Context.SessionManager.UserSettingsManager.VskladSettings;
            Document document = SbuhLoader.LoadDTElCopy(xdoc,
                settings.AddVinToName,
                settings.AddArticleToName,
                settings.AddFullDescriptionToNameAuto,
                settings.AddCommercialName,
                settings.NotAddModelToName,
                settings.SeparatorCommercialName,
                settings.RateNDS,
                false,
                true,
                importResult);

            // The registry number and correction from the file are overwritten with the values
            // passed in, which are also the ones used for deletion below, so the delete and the
            // saved document agree.
            document.GtdRegistryNumber1 = gtdRegistryNumber1;
            document.GtdRegistryNumber2 = gtdRegistryNumber2;
            document.GtdRegistryNumber3 = gtdRegistryNumber3;
            document.CorrectionNumber = correctionNumber;

            // When no BIN is passed, the licence's BIN is used; it can still be null, and the
            // lookup then matches documents stored without a BIN or with an empty one.
            bin = bin ?? LicContext.LicenseData?.BIN;
            // Deleting first keeps a single stored document per BIN, registry number and
            // correction: saving the same declaration again replaces it.
            VskladDataContext.DeleteDocumentsByRegNum(bin, gtdRegistryNumber1, gtdRegistryNumber2, gtdRegistryNumber3, correctionNumber);
            try
            {
                // SaveDocument is called without importResult, so its own truncation reporting is
                // skipped and the errors are added once, here.
                VskladDataContext.SaveDocument(document, bin);
            }
            catch (Exception exception)
            {
                if (importResult != null && VskladDataContext.IsTruncationError(exception))
                {
                    VskladDataContext.AppendTruncationErrors(document, importResult);
                }
                // The exception is rethrown after the errors are recorded, so the caller still
                // sees the failure and can read the collected field errors from importResult.
                throw;
            }
            return document;
        }

        /// <summary>
        /// Products of the declaration's goods items.
        /// </summary>
        public static int GetDTProductCount(IEnumerable<Product> products)
        {
            // Both plain and total goods items of the declaration count; specification products do
            // not. A null sequence gives 0.
            return products == null ? 0 : products.Count(p => p.ProductType == VskladProductType.DTProduct || p.ProductType == VskladProductType.DTTotalProduct);
        }

        public static int GetSpecificationProductCount(IEnumerable<Product> products)
        {
            return products == null ? 0 : products.Count(p => p.ProductType == VskladProductType.SpecificationProduct);
        }

        /// <summary>
        /// The goods item of the declaration a product belongs to: the product itself or its
        /// nearest declaration ancestor.
        /// </summary>
        public static Product GetDTProduct(IEnumerable<Product> products, Product product)
        {
            List<Product> list = products.ToList();
            Product current = product;
            // Walks up through ParentKey until it reaches a plain or total goods item. The walk
            // stops with null when a parent key is null or no product in the list has that key.
            while (current != null && current.ProductType != VskladProductType.DTProduct && current.ProductType != VskladProductType.DTTotalProduct)
            {
                current = current.ParentKey == null ? null : list.FirstOrDefault(p => p.Key == current.ParentKey);
            }
            // When the chain ends without a declaration item, the product passed in is returned
            // itself.
            return current ?? product;
        }

        /// <summary>
        /// Maps each Cyrillic letter to the Latin letter that looks like it. Lower case covers
        /// fewer letters than upper case: 'м', 'н', 'т' and 'в' stay as they are.
        /// </summary>
        private static readonly Dictionary<char, char> RusToLat = new Dictionary<char, char>
        {
            { 'А', 'A' }, { 'В', 'B' }, { 'Е', 'E' }, { 'К', 'K' }, { 'М', 'M' }, { 'Н', 'H' }, { 'О', 'O' },
            { 'Р', 'P' }, { 'С', 'C' }, { 'Т', 'T' }, { 'Х', 'X' }, { 'У', 'Y' },
            { 'а', 'a' }, { 'е', 'e' }, { 'о', 'o' }, { 'р', 'p' }, { 'с', 'c' }, { 'х', 'x' }, { 'у', 'y' }, { 'к', 'k' },
        };

        /// <summary>
        /// Replaces Cyrillic letters that look like Latin ones with the Latin letters and counts
        /// the replacements.
        /// </summary>
        public static string ReplaceRusToLat(string value, ref int count)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            char[] chars = value.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                char latin;
                if (RusToLat.TryGetValue(chars[i], out latin))
                {
                    chars[i] = latin;
                    // The count is added to, not reset, so a caller can total the replacements
                    // over several strings. "КАМАЗ" becomes "KAMAЗ" and adds 4, because 'З' has no
                    // entry.
                    count++;
                }
            }
            return new string(chars);
        }
    }
}
