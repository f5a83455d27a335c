/*
 * Merges declaration product rows and serves per-document helpers for calculated fields.
 * CombineProductsInDT groups rows and folds each group's amounts into its first row through
 * SumValues, then removes the other rows from the header. GetProductCalculator keeps one
 * ProductCalculator per document in a weak table, so the entry goes away with the document.
 * ValidateSchema reads the schema's XML formulas and checks that each field they name is a
 * property of the user fields type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DALRETRO.AppServices.CalculateParametersServices;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Объединение товаров ДТ, расчетные поля
    /// </summary>
    public static partial class Context
    {
        /// <summary>
        /// Объединить строки товаров с одним кодом ТН ВЭД (и наименованием, если byName) в одну:
        /// количества, веса, стоимости и платежи суммируются; при combinePackages места считаются
        /// по описаниям упаковки: целые места складываются, частично занятое место описания
        /// считается один раз, описания перечисляются через запятую
        /// </summary>
        public static void CombineProductsInDT(FormatDt formatDt, bool combinePackages, bool byName)
        {
            // Virtual rows are left out. Sorting by OrderView makes the row with the lowest
            // OrderView the one that keeps the totals.
            var products = formatDt.DocHeader.Products.Where(p => !p.IsVirtual).OrderBy(p => p.OrderView).ToList();
            var groups = products.GroupBy(p => byName ? (p.TnvedCode ?? string.Empty) + "\u0001" + (p.Name ?? string.Empty) : (p.TnvedCode ?? string.Empty));
            foreach (var group in groups)
            {
                var items = group.ToList();
                // A group with a single row is left as it is.
                if (items.Count < 2)
                    continue;
                var first = items[0];
                var rest = items.Skip(1).ToList();

                // Each sum includes the first row's own value, so it is not counted twice.
                first.InvoiceCost = SumValues(items, p => p.InvoiceCost);
                first.InvoiceCostNat = SumValues(items, p => p.InvoiceCostNat);
                first.CustomsCost = SumValues(items, p => p.CustomsCost);
                first.Netto = SumValues(items, p => p.Netto);
                first.Brutto = SumValues(items, p => p.Brutto);
                first.QtyTransp = SumValues(items, p => p.QtyTransp);
                first.PhysicalQty1 = SumValues(items, p => p.PhysicalQty1);
                first.PhysicalQty2 = SumValues(items, p => p.PhysicalQty2);
                first.Sbor = SumValues(items, p => p.Sbor);
                first.DutySum = SumValues(items, p => p.DutySum);
                first.AntidempingSum = SumValues(items, p => p.AntidempingSum);
                first.NDSSum = SumValues(items, p => p.NDSSum);

                if (combinePackages)
                {
                    var byDescription = items.GroupBy(p => p.PackDescription ?? string.Empty).ToList();
                    var packCount = items.Where(p => p.PackCount.HasValue).Select(p => p.PackCount.Value).ToList();
                    // PackCount stays null only when no row in the group has a count.
                    first.PackCount = packCount.Count > 0 ? packCount.Sum() : (int?)null;
                    // A partial place counts once per description: the largest PackCountPart of
                    // each description is taken, and these are summed. For example, rows "A" with
                    // parts 1 and 1 and a row "B" with part 1 give 1 + 1 = 2.
                    var parts = byDescription.Select(d => d.Max(p => p.PackCountPart ?? 0)).Sum();
                    first.PackCountPart = parts;
                    // Empty descriptions are left out of the joined list.
                    first.PackDescription = string.Join(",", byDescription.Select(d => d.Key).Where(d => d.Length > 0));
                }

                // Groups come from the copied list, so removing rows from DocHeader.Products does
                // not change the grouping.
                foreach (var product in rest)
                    formatDt.DocHeader.Products.Remove(product);
            }
        }

        /// <summary>
        /// Null values are skipped. The result is null only when every value is null; for example
        /// null, 2 and 3 give 5.
        /// </summary>
        private static decimal? SumValues(IEnumerable<Product> products, Func<Product, decimal?> value)
        {
            decimal? sum = null;
            foreach (var product in products)
            {
                var v = value(product);
                if (v.HasValue)
                    sum = (sum ?? 0) + v.Value;
            }
            return sum;
        }

        private static readonly ConditionalWeakTable<IExpressionDocument, ProductCalculator> productCalculators = new ConditionalWeakTable<IExpressionDocument, ProductCalculator>();

        /// <summary>
        /// Калькулятор расчетных полей документа: один на документ, пока документ жив
        /// </summary>
        public static ProductCalculator GetProductCalculator(IExpressionDocument document)
        {
            // The calculator is created on the first call for a document and reused on later
            // calls.
            return productCalculators.GetValue(document, d => new ProductCalculator(d));
        }

        /// <summary>
        /// Схема применима целиком: все ее поля есть среди пользовательских полей
        /// </summary>
        public static bool ValidateSchema(ExpressionSchema schema, out string message)
        {
            message = string.Empty;
            // A missing schema or one with empty formulas cannot be applied.
            if (schema == null || string.IsNullOrEmpty(schema.Expressions))
            {
                message = "Схема не содержит формул.";
                return false;
            }
            List<string> fields;
            try
            {
                // Malformed XML makes Parse throw; the catch below turns that into the message.
                fields = System.Xml.Linq.XDocument.Parse(schema.Expressions).Root.Elements("Item")
                    .Select(i => new ExpressionInfo { Parameter = (string)i.Attribute("Parameter") }.GetUserFieldName())
                    .ToList();
            }
            catch (Exception ex)
            {
                message = "Не удалось прочитать схему: " + ex.Message;
                return false;
            }
            // Поле, которого нет у пользовательских полей, при применении схемы отбрасывается
            var missing = fields.Where(f => UserFieldsHelper.UserFieldsType?.GetProperty(f) == null).Distinct().ToList();
            // When UserFieldsType is null, every field of the schema counts as missing.
            if (missing.Count > 0)
            {
                message = "В схеме есть поля, которых нет среди пользовательских полей: " + string.Join(", ", missing) + ".";
                return false;
            }
            return true;
        }
    }
}
