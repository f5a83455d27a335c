/*
 * Writes the XML report of a warehouse document: a Report root with the registry number and the
 * two parties, then one Product element per row from ReportRows.GetRows. Each row gets the same
 * fixed set of columns whatever a template chose. Marking codes are dealt to the rows by
 * ReportRows.DealMarkingCodes before the loop, and the invoice documents come as text from
 * G44InvoiceDocuments.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// XML report of a warehouse document: one Product element per row with the values of the
    /// goods, its position and its marking code. The document itself is not changed.
    /// </summary>
    public static class XmlReport
    {
        public static void SaveReport(Document document, string fileName)
        {
            List<Product> rows = ReportRows.GetRows(document);
            // The dictionary must hold every row: indexing it by a product it lacks throws
            // KeyNotFoundException, while a null code is written as an empty element.
            Dictionary<Product, string> markingCodes = ReportRows.DealMarkingCodes(document, rows);

            var products = new XElement("Products");
            foreach (Product product in rows)
            {
                // Every element is written even when empty: nulls become empty strings, and
                // numbers and dates go through ReportRows.Format, so each Product has the same
                // children in the same order.
                products.Add(new XElement("Product",
                    new XElement("DTProductNumber", ReportRows.Format(product.DTProductNumber)),
                    new XElement("SpecificationProductNumber", ReportRows.Format(product.SpecificationProductNumber)),
                    new XElement("Identifier", product.Identifier ?? string.Empty),
                    new XElement("Tnved", product.Tnved ?? string.Empty),
                    new XElement("Name", product.Name ?? string.Empty),
                    new XElement("GoodsQuantity", ReportRows.Format(product.GoodsQuantity)),
                    new XElement("UnitQualifierCode", product.UnitQualifierCode ?? string.Empty),
                    new XElement("Brutto", ReportRows.Format(product.Brutto)),
                    new XElement("Netto", ReportRows.Format(product.Netto)),
                    new XElement("InvoiceCost", ReportRows.Format(product.InvoiceCost)),
                    new XElement("CustomsCost", ReportRows.Format(product.CustomsCost)),
                    new XElement("InvoiceNumber", product.InvoiceNumber ?? string.Empty),
                    new XElement("InvoiceDate", ReportRows.Format(product.InvoiceDate)),
                    new XElement("Ntin", product.Ntin ?? string.Empty),
                    new XElement("Gtin", product.Gtin ?? string.Empty),
                    new XElement("MarkingCode", markingCodes[product] ?? string.Empty),
                    new XElement("InvoiceDocuments", G44InvoiceDocuments.GetReportText(product))));
            }

            // Written in UTF-8 with a declaration; XDocument.Save replaces an existing file.
            new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("Report",
                    new XElement("DTNumber", ReportRows.GetRegistryNumber(document)),
                    new XElement("Consignor", document.Consignor ?? string.Empty),
                    new XElement("Consignee", document.Consignee ?? string.Empty),
                    products)).Save(fileName);
        }
    }
}
