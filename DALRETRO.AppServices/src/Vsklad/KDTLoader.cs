using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// What a KDT (or a repeated DT) replaces in the warehouse document.
    /// </summary>
    public class ImportKDTConfig
    {
        public Document Document { get; set; }

        public string KDTFileName { get; set; }

        public bool AddVinToName { get; set; }

        public bool AddCommercialName { get; set; }

        public bool NotAddModelToName { get; set; }

        public string SeparatorCommercialName { get; set; }

        public decimal RateNDS { get; set; }

        /// <summary>TN VED code (graph 33).</summary>
        public bool G33 { get; set; }

        /// <summary>Gross and net weight (graphs 35 and 38).</summary>
        public bool G35 { get; set; }

        /// <summary>Invoice cost (graph 42).</summary>
        public bool G42 { get; set; }

        /// <summary>Customs cost (graph 45).</summary>
        public bool G45 { get; set; }

        /// <summary>Payments and rates (graph 47).</summary>
        public bool G47 { get; set; }

        /// <summary>Description of the goods (graph 31).</summary>
        public bool G311 { get; set; }

        /// <summary>Quantity in the additional unit and the unit.</summary>
        public bool QtyAndUnit { get; set; }
    }

    public enum KDTValidateResult
    {
        Success,
        /// <summary>The registry number is not the declaration's.</summary>
        ErrorRegNumber,
        /// <summary>The number of goods items differs.</summary>
        ErrorGroupCount,
        /// <summary>The goods items are numbered otherwise.</summary>
        ErrorGroupNum
    }

    /// <summary>
    /// Loads the electronic copy of a KDT or DT from the declaration module and carries the
    /// chosen graphs over to the goods items of the warehouse document.
    /// </summary>
    public class KDTLoader
    {
        private static readonly XNamespace NsMain = SbuhLoader.NsMain;

        private ImportKDTConfig config;
        private Document kdt;

        /// <summary>The file was a KDT (not a DT).</summary>
        public bool isKDT { get; private set; }

        /// <summary>
        /// Reads the file; false when it is neither a DT nor a KDT.
        /// </summary>
        public bool LoadKDT(ImportKDTConfig config, FileImportResult importResult)
        {
            this.config = config;
            XDocument xdoc = VskladContext.LoadXDocumentFromFile(config.KDTFileName);
            if (TemplateXform.Converter.IsKedenGoodsDeclaration(xdoc))
            {
                var report = new TemplateXform.ConversionReport();
                try
                {
                    xdoc = TemplateXform.Converter.Convert(xdoc, report);
                }
                finally
                {
                    ConversionReportMapper.Map(report, importResult);
                }
            }

            string root = xdoc.Root == null ? string.Empty : xdoc.Root.Name.LocalName;
            isKDT = string.Equals(root, "KDTout_CU", StringComparison.OrdinalIgnoreCase);
            if (!isKDT && !string.Equals(root, "ESADout_CU", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (isKDT)
            {
                ToDeclarationLayout(xdoc);
            }

            kdt = SbuhLoader.LoadDTElCopy(xdoc, config.AddVinToName, false, false, config.AddCommercialName,
                config.NotAddModelToName, config.SeparatorCommercialName, config.RateNDS, false, false, importResult);
            return true;
        }

        /// <summary>
        /// The file must carry the document's registry number and the same goods items in the
        /// same order.
        /// </summary>
        public KDTValidateResult Validate()
        {
            Document document = config.Document;
            if (kdt.GtdRegistryNumber1 != document.GtdRegistryNumber1
                || kdt.GtdRegistryNumber2 != document.GtdRegistryNumber2
                || kdt.GtdRegistryNumber3 != document.GtdRegistryNumber3)
            {
                return KDTValidateResult.ErrorRegNumber;
            }
            List<Product> goods = GetGoods(document);
            List<Product> kdtGoods = GetGoods(kdt);
            if (goods.Count != kdtGoods.Count)
            {
                return KDTValidateResult.ErrorGroupCount;
            }
            if (!goods.Select(p => p.DTProductNumber).SequenceEqual(kdtGoods.Select(p => p.DTProductNumber)))
            {
                return KDTValidateResult.ErrorGroupNum;
            }
            return KDTValidateResult.Success;
        }

        /// <summary>
        /// Copies the chosen graphs of each goods item of the file onto the goods item of the
        /// document with the same number.
        /// </summary>
        public void Import()
        {
            Dictionary<int?, Product> source = GetGoods(kdt).ToDictionary(p => p.DTProductNumber);
            foreach (Product target in GetGoods(config.Document))
            {
                Product from;
                if (!source.TryGetValue(target.DTProductNumber, out from))
                {
                    continue;
                }
                if (config.G33)
                {
                    target.Tnved = from.Tnved;
                }
                if (config.G35)
                {
                    target.Brutto = from.Brutto;
                    target.Netto = from.Netto;
                }
                if (config.G42)
                {
                    target.InvoiceCost = from.InvoiceCost;
                }
                if (config.G45)
                {
                    target.CustomsCost = from.CustomsCost;
                }
                if (config.G47)
                {
                    target.PaymentSbor = from.PaymentSbor;
                    target.PaymentDuty = from.PaymentDuty;
                    target.PaymentExcise = from.PaymentExcise;
                    target.PaymentNDS = from.PaymentNDS;
                    target.PaymentSafeDuty = from.PaymentSafeDuty;
                    target.PaymentAntidemping = from.PaymentAntidemping;
                    target.PaymentSpecial = from.PaymentSpecial;
                    target.RateSbor = from.RateSbor;
                    target.RateDuty = from.RateDuty;
                    target.RateExcise = from.RateExcise;
                    target.RateNDS = from.RateNDS;
                    target.RateSafeDuty = from.RateSafeDuty;
                    target.RateAntidemping = from.RateAntidemping;
                    target.RateSpecial = from.RateSpecial;
                }
                if (config.G311)
                {
                    target.Name = from.Name;
                }
                if (config.QtyAndUnit)
                {
                    target.GoodsQuantity = from.GoodsQuantity;
                    target.UnitQualifierCode = from.UnitQualifierCode;
                    target.UnitQualifierName = from.UnitQualifierName;
                }
            }
            config.Document.IsChanged = true;
        }

        private static List<Product> GetGoods(Document document)
        {
            return document.Products
                .Where(p => p.ProductType == VskladProductType.DTProduct || p.ProductType == VskladProductType.DTTotalProduct)
                .OrderBy(p => p.Key)
                .ToList();
        }

        /// <summary>
        /// A KDT has the layout of a DT under its own names: its elements take the names of the
        /// declaration so the same loader reads them.
        /// </summary>
        private static void ToDeclarationLayout(XDocument xdoc)
        {
            XNamespace kdtNamespace = xdoc.Root.Name.Namespace;
            foreach (XElement element in xdoc.Root.DescendantsAndSelf().ToList())
            {
                if (element.Name.Namespace == kdtNamespace)
                {
                    element.Name = NsMain + element.Name.LocalName.Replace("KDTout_CU", "ESADout_CU");
                }
            }
        }
    }
}
