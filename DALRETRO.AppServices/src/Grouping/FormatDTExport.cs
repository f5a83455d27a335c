/*
 * Writes declaration goods to an SE1 XML file. The root holds the regime code and the item count,
 * followed by one goods element per top-level product, numbered from 1, with fields placed under
 * G-named elements. GetTopProducts supplies the top-level products from doc.GroupItems: group
 * virtual products plus products outside any group. The same filter feeds both G5 and the loop, so
 * G5 equals the number of goods elements written. Value drops any field whose value is null or
 * formats to empty text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Grouping
{
    /// <summary>
    /// Выгрузка товаров ДТ в файл SE1: элемент goods на товар ДТ (виртуальный товар группы или
    /// несгруппированный товар), поля - по графам ДТ
    /// </summary>
    public static class FormatDTExport
    {
        public static void CreateSe1File(FormatDt formatDt, string fileName)
        {
            var root = new XElement("se1",
                Value("G1", formatDt.GtdRegime?.DirectCode),
                Value("G5", GetTopProducts(formatDt).Count));
            int number = 0;
            foreach (var product in GetTopProducts(formatDt))
            {
                // G31 takes Name and falls back to GoodyName when Name is null or empty. Nested
                // elements such as G33 are still written even when all of their children are
                // omitted.
                root.Add(new XElement("goods",
                    Value("G32", ++number),
                    Value("G31", string.IsNullOrEmpty(product.Name) ? product.GoodyName : product.Name),
                    new XElement("G33", Value("code", product.TnvedCode), Value("dopcode", product.DopCode)),
                    new XElement("G34", Value("code", product.Country?.Code)),
                    Value("G35", product.Brutto),
                    Value("G38", product.Netto),
                    new XElement("G41", Value("qty", product.QtyTransp), Value("unit", product.Unit?.Code)),
                    new XElement("G42", Value("cost", product.InvoiceCost), Value("currency", product.InvCurrency?.Code)),
                    Value("G45", product.CustomsCost)));
            }
            new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(fileName);
        }

        /// <summary>
        /// Товары ДТ по порядку: виртуальные товары групп и товары вне групп
        /// </summary>
        private static List<Product> GetTopProducts(FormatDt formatDt)
        {
            // A ParentKeyId of Guid.Empty counts as no parent, the same as null.
            return formatDt.GroupItems.Where(p => p.IsVirtual || !p.ParentKeyId.HasValue || p.ParentKeyId.Value == Guid.Empty).ToList();
        }

        private static XElement Value(string name, object value)
        {
            if (value == null)
                return null;
            // IFormattable values are formatted with the invariant culture, so a decimal 1234.5 is
            // written as "1234.5" whatever the machine's locale. Returning null lets callers pass
            // the result as content, which LINQ to XML ignores, so the element is simply left out.
            var text = value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
            return string.IsNullOrEmpty(text) ? null : new XElement(name, text);
        }
    }
}
