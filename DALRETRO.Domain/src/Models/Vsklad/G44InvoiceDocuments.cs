/*
 * Converts a product's invoice entries (G44 items with code 04021 or 04025) to and from one
 * editable line of text. GetSearchText prints each invoice as its code, an optional escaped number
 * and an optional "ОТ dd.MM.yyyy" date, joined by ", ". ReplaceInvoices parses edited text through
 * SplitEntries and ParseInvoices and swaps the product's old invoice items for the new ones in
 * place. ValidateText runs the same parse only so that it can throw. GetReportText walks up parent
 * keys to the declaration product whose invoices are shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Domain.Models.Vsklad
{
    public static class G44InvoiceDocuments
    {
        public static bool IsInvoice(G44Item item)
        {
            return item != null && (item.DocumentCode == "04021" || item.DocumentCode == "04025");
        }

        public static bool IsDeclarationProduct(Product product)
        {
            return product != null && (product.ProductType == VskladProductType.DTProduct ||
                product.ProductType == VskladProductType.DTTotalProduct ||
                product.ProductType == VskladProductType.DTSubProduct);
        }

        public static List<G44Item> GetInvoices(Product product)
        {
            // Keeps the order the items have in G44Data.List, which is also the order
            // GetSearchText prints and ReplaceInvoices compares.
            return product == null ? new List<G44Item>() : product.G44Data.List.Where(IsInvoice).ToList();
        }

        public static string GetSearchText(Product product)
        {
            return IsDeclarationProduct(product)
                ? string.Join(", ", GetInvoices(product).Select(FormatInvoice))
                : string.Empty;
        }

        /// <summary>
        /// Returns false when the parsed text matches the existing invoices, and true after
        /// replacing them. Any FormatException from parsing is thrown before the list is changed.
        /// </summary>
        public static bool ReplaceInvoices(Product product, string text)
        {
            if (!IsDeclarationProduct(product))
                throw new InvalidOperationException("Список инвойсов редактируется только у товара ДТ.");

            var newInvoices = ParseInvoices(text);
            var sourceList = product.G44Data.List;
            var oldInvoices = sourceList.Where(IsInvoice).ToList();
            if (oldInvoices.Count == newInvoices.Count)
            {
                // The comparison goes by position, so the same invoices in a different order count
                // as a change. Dates are compared only when both sides have one.
                var sameText = oldInvoices.Zip(newInvoices, (oldItem, newItem) =>
                    oldItem.DocumentCode == newItem.DocumentCode &&
                    oldItem.DocumentNum == newItem.DocumentNum &&
                    oldItem.DocumentDate.HasValue == newItem.DocumentDate.HasValue &&
                    (!oldItem.DocumentDate.HasValue ||
                     oldItem.DocumentDate.Value == newItem.DocumentDate.Value)).All(equal => equal);
                if (sameText)
                    return false;
            }

            // The index is taken before RemoveAll. Every removed item lies at or after it, so it
            // still marks the same slot afterwards. For example, [A, inv, B, inv] gives index 1,
            // and the result is [A, new..., B].
            var insertIndex = sourceList.FindIndex(IsInvoice);
            if (insertIndex < 0)
                insertIndex = sourceList.Count;
            sourceList.RemoveAll(IsInvoice);
            sourceList.InsertRange(insertIndex, newInvoices);
            return true;
        }

        public static void ValidateText(string text)
        {
            ParseInvoices(text);
        }

        private static List<G44Item> ParseInvoices(string text)
        {
            var result = new List<G44Item>();
            // Blank text parses to no invoices, so ReplaceInvoices then removes every invoice.
            if (string.IsNullOrWhiteSpace(text))
                return result;

            foreach (var raw in SplitEntries(text))
            {
                // The five-character code must be followed by whitespace or by the end of the
                // entry, so "04021X" is rejected.
                if (raw.Length < 5 || (raw.Substring(0, 5) != "04021" && raw.Substring(0, 5) != "04025") ||
                    (raw.Length > 5 && !char.IsWhiteSpace(raw[5])))
                    throw new FormatException("Каждый инвойс должен начинаться с кода 04021 или 04025.");

                var body = raw.Substring(5).Trim();
                DateTime? date = null;
                // The date is taken after the last " ОТ ", so earlier occurrences stay part of the
                // number. A body that starts with "ОТ " overrides this. For example, "04025 ОТ
                // 01.02.2020" gives an empty number and a date.
                var index = body.LastIndexOf(" ОТ ", StringComparison.OrdinalIgnoreCase);
                var startIndex = index < 0 ? -1 : index + 4;
                if (body.StartsWith("ОТ ", StringComparison.OrdinalIgnoreCase))
                {
                    index = 0;
                    startIndex = 3;
                }

                if (startIndex >= 0)
                {
                    var value = body.Substring(startIndex).Trim();
                    // Once a date marker is found, everything after it must be exactly dd.MM.yyyy,
                    // or the whole parse fails.
                    if (!DateTime.TryParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate))
                        throw new FormatException("Дата инвойса должна иметь формат дд.мм.гггг.");
                    date = parsedDate;
                    body = body.Substring(0, index).TrimEnd();
                }

                result.Add(new G44Item
                {
                    DocumentCode = raw.Substring(0, 5),
                    DocumentNum = body,
                    DocumentDate = date
                });
            }

            return result;
        }

        /// <summary>
        /// Splits on unescaped commas. A backslash may escape only a comma or another backslash.
        /// Entries are trimmed, and any empty entry throws, including one left by a trailing comma.
        /// Because the method yields lazily, its errors surface while ParseInvoices enumerates it.
        /// </summary>
        private static IEnumerable<string> SplitEntries(string text)
        {
            var current = new StringBuilder();
            for (var index = 0; index < text.Length; index++)
            {
                var character = text[index];
                if (character == '\\')
                {
                    index++;
                    if (index == text.Length || (text[index] != ',' && text[index] != '\\'))
                        throw new FormatException("Обратную косую черту и запятую в номере инвойса необходимо экранировать.");
                    current.Append(text[index]);
                    continue;
                }

                if (character == ',')
                {
                    var value = current.ToString().Trim();
                    if (value.Length == 0)
                        throw new FormatException("Пустая запись инвойса.");
                    yield return value;
                    current.Clear();
                    continue;
                }

                current.Append(character);
            }

            var last = current.ToString().Trim();
            if (last.Length == 0)
                throw new FormatException("Пустая запись инвойса.");
            yield return last;
        }

        public static string GetReportText(Product product)
        {
            var declarationProduct = FindDeclarationProduct(product);
            return declarationProduct == null ? string.Empty : GetSearchText(declarationProduct);
        }

        /// <summary>
        /// Returns the product itself if it is a declaration product. Otherwise it follows
        /// ParentKey through product.Document.Products until it reaches a declaration product. A
        /// missing parent, or a key already visited in a cycle, ends the search with null.
        /// </summary>
        private static Product FindDeclarationProduct(Product product)
        {
            if (IsDeclarationProduct(product))
                return product;
            if (product == null || product.Document == null)
                return null;

            var visited = new HashSet<int>();
            var current = product;
            while (current.ParentKey.HasValue && visited.Add(current.ParentKey.Value))
            {
                current = product.Document.Products.FirstOrDefault(p => p.Key == current.ParentKey.Value);
                if (current == null)
                    return null;
                if (IsDeclarationProduct(current))
                    return current;
            }

            return null;
        }

        private static string FormatInvoice(G44Item item)
        {
            // Backslashes are doubled before commas are escaped, so the backslashes added for
            // commas are not doubled again. This mirrors SplitEntries; for example, the number
            // "A,B" prints as "A\,B" and parses back to "A,B".
            var number = (item.DocumentNum ?? string.Empty).Replace("\\", "\\\\").Replace(",", "\\,");
            var text = item.DocumentCode + (number.Length == 0 ? string.Empty : " " + number);
            return !item.DocumentDate.HasValue
                ? text
                : $"{text} ОТ {item.DocumentDate.Value:dd.MM.yyyy}";
        }
    }
}
