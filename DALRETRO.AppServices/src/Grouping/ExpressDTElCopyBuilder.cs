/*
 * Writes the given products as an XML electronic copy of the express declaration. Each product
 * becomes one ESADout_CUGoods element, numbered from 1, inside a goods shipment whose
 * TotalGoodsNumber is the list count. The shipment sits under a root that carries the
 * declaration's document ID and general waybill. Elements are built through the shared
 * ElCopyBuilder helpers and namespaces, and the finished tree goes through
 * ElCopyBuilder.CleanInvalidXmlChars before it is saved to fileName, overwriting any file already
 * there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Grouping
{
    /// <summary>
    /// Электронная копия экспресс-декларации (товары второй части, Items2) в формате ESADout_CU 5.0.7:
    /// товар ДТ на каждый товар
    /// </summary>
    public static class ExpressDTElCopyBuilder
    {
        public static void Build(ExpressDT expressDT, string fileName, List<Product> products)
        {
            var shipment = new XElement(ElCopyBuilder.NsMain + "ESADout_CUGoodsShipment",
                ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "TotalGoodsNumber", products.Count));
            // The counter is pre-incremented below, so the first product gets GoodsNumeric 1 and
            // the last gets products.Count, which matches TotalGoodsNumber.
            int goodsNumeric = 0;
            foreach (var product in products)
            {
                // The nested group description uses GoodyName and falls back to Name when
                // GoodyName is null or empty, while the top-level GoodsDescription always takes
                // Name. The origin country code is null when Country is null.
                shipment.Add(new XElement(ElCopyBuilder.NsMain + "ESADout_CUGoods",
                    ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "GoodsNumeric", ++goodsNumeric),
                    ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "GoodsDescription", product.Name),
                    ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "GrossWeightQuantity", product.Brutto),
                    ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "NetWeightQuantity", product.Netto),
                    ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "InvoicedCost", product.InvoiceCost),
                    ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "CustomsCost", product.CustomsCost),
                    ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "GoodsTNVEDCode", product.TnvedCode),
                    ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "OriginCountryCode", product.Country?.Code),
                    new XElement(ElCopyBuilder.NsCatESAD + "GoodsGroupDescription",
                        ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "GoodsDescription", string.IsNullOrEmpty(product.GoodyName) ? product.Name : product.GoodyName),
                        new XElement(ElCopyBuilder.NsCatESAD + "GoodsGroupInformation",
                            ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "Manufacturer", product.Manufacturer),
                            ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "TradeMark", product.Trademark),
                            ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "GoodsMark", product.Brand),
                            ElCopyBuilder.Element(ElCopyBuilder.NsCatESAD + "GoodsModel", product.Model)))));
            }

            // Declaring the cat_ru and catESAD_cu prefixes on the root lets nested elements in
            // those namespaces serialize with the prefixes instead of repeating declarations.
            // DocumentID is the ID text in upper case. The shipment built above is attached last,
            // after DocumentID and GeneralWaybill.
            var root = new XElement(ElCopyBuilder.NsMain + "ESADout_CU",
                new XAttribute(XNamespace.Xmlns + "cat_ru", ElCopyBuilder.NsCatRu.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "catESAD_cu", ElCopyBuilder.NsCatESAD.NamespaceName),
                new XElement(ElCopyBuilder.NsCatRu + "DocumentID", expressDT.ID.ToString().ToUpperInvariant()),
                ElCopyBuilder.Element(ElCopyBuilder.NsMain + "GeneralWaybill", expressDT.GeneralWaybill),
                shipment);
            // Called only once the whole tree is assembled, so every value added above passes
            // through it.
            ElCopyBuilder.CleanInvalidXmlChars(root);
            // The declaration is XML 1.0 with UTF-8 encoding, and a null standalone value leaves
            // that attribute out.
            new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(fileName);
        }
    }
}
