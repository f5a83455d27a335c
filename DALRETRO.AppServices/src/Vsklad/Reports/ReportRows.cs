/*
 * Gives the report builders their rows and cell text. GetRows picks the leaf lines,
 * DealMarkingCodes spreads marking codes over them, GetValue reads a parameter by reflection, and
 * Format turns any value into invariant-culture text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// Rows and values shared by the Excel and XML reports of a warehouse document.
    /// </summary>
    internal static class ReportRows
    {
        /// <summary>
        /// The lowest products of the tree (a goods item without positions, or each position),
        /// in key order.
        /// </summary>
        public static List<Product> GetRows(Document document)
        {
            List<Product> products = document.Products.OrderBy(p => p.Key).ToList();
            // A line is a row when no line names its key as ParentKey. With key 1 parenting keys 2
            // and 3 and key 4 parenting none, the rows are 2, 3 and 4.
            var parents = new HashSet<int>(products.Where(p => p.ParentKey.HasValue).Select(p => p.ParentKey.Value));
            return products.Where(p => !parents.Contains(p.Key)).ToList();
        }

        public static string GetRegistryNumber(Document document)
        {
            // The date part is written as ddMMyy. Without a date both slashes stay, giving the
            // first part, two slashes, then the third part.
            return document.GtdRegistryNumber1 + "/"
                + (document.GtdRegistryNumber2.HasValue ? document.GtdRegistryNumber2.Value.ToString("ddMMyy", CultureInfo.InvariantCulture) : string.Empty)
                + "/" + document.GtdRegistryNumber3;
        }

        /// <summary>
        /// Value of a parameter: the product property of the same name, else the document's.
        /// </summary>
        public static object GetValue(Document document, Product product, VskladParameterType parameter)
        {
            if (parameter == VskladParameterType.DTNumber)
            {
                return GetRegistryNumber(document);
            }

            // The enum member's name must match a public instance property. Product is looked up
            // first, so a name on both types reads the product's value, and a name on neither
            // gives null.
            string name = parameter.ToString();
            PropertyInfo property = typeof(Product).GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
            {
                return property.GetValue(product);
            }
            property = typeof(Document).GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            return property == null ? null : property.GetValue(document);
        }

        /// <summary>
        /// The marking code of each row. A list kept whole on the goods item, or repeated on
        /// each of its positions by older loads, is dealt one code to a position.
        /// </summary>
        public static Dictionary<Product, string> DealMarkingCodes(Document document, List<Product> rows)
        {
            var result = new Dictionary<Product, string>();
            // Rows are grouped by ParentKey; lines with no parent form one group of their own,
            // with no parent codes.
            foreach (var siblings in rows.GroupBy(p => p.ParentKey))
            {
                List<Product> positions = siblings.ToList();
                Product parent = siblings.Key.HasValue ? document.Products.FirstOrDefault(p => p.Key == siblings.Key.Value) : null;
                List<string> shared = null;
                // Only two or more siblings that all carry one equal code form a shared list.
                if (positions.Count > 1 && positions.All(p => p.MarkingCode == positions[0].MarkingCode))
                {
                    shared = Split(positions[0].MarkingCode);
                }
                List<string> parentCodes = parent == null ? new List<string>() : Split(parent.MarkingCode);

                for (int i = 0; i < positions.Count; i++)
                {
                    Product position = positions[i];
                    string code;
                    // A shared list with two or more codes is dealt by place: codes A, B, C over
                    // two positions give A and B. Positions beyond the end of the list get null.
                    if (shared != null && shared.Count > 1)
                    {
                        code = i < shared.Count ? shared[i] : null;
                    }
                    else if (string.IsNullOrEmpty(position.MarkingCode) && parentCodes.Count > 0)
                    {
                        // An empty own code takes the parent's code at the same place: parent
                        // codes X, Y over three empty positions give X, Y and null.
                        code = i < parentCodes.Count ? parentCodes[i] : null;
                    }
                    else
                    {
                        // Otherwise, including a shared list of a single code, the position keeps
                        // its own code.
                        code = position.MarkingCode;
                    }
                    result[position] = code;
                }
            }
            return result;
        }

        private static List<string> Split(string codes)
        {
            // Splits on commas, trims each part and drops empty ones, so " a, ,b" gives a and b;
            // null or empty input gives an empty list.
            return string.IsNullOrEmpty(codes)
                ? new List<string>()
                : codes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
        }

        public static string Format(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Dates and decimals are written without culture: dates as dd.MM.yyyy, decimals with a
            // dot and no grouping.
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            }
            if (value is decimal)
            {
                return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
