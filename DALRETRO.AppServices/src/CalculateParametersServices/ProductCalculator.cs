/*
 * Fills product user fields by evaluating formulas, each writing its result into the user field
 * named by that formula. SetExpressions stores the formulas reordered so that a formula producing
 * a field runs before any formula that reads it. AttachProducts adds extra products to be computed
 * along with the document items. Evalute then runs every non-blank formula on every product that
 * has user fields, and records failures in Errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Infrastructure.Expressions;

namespace DALRETRO.AppServices.CalculateParametersServices
{
    /// <summary>
    /// Расчет пользовательских полей товаров документа по формулам: идентификатор формулы -
    /// пользовательское поле товара; формулы считаются в порядке зависимостей
    /// </summary>
    public class ProductCalculator
    {
        private readonly IExpressionDocument document;
        private readonly List<Product> attachedProducts = new List<Product>();
        /// <summary>
        /// Replaced as a whole by SetExpressions; until then it is empty and Evalute computes
        /// nothing.
        /// </summary>
        private List<ExpressionInfo> expressions = new List<ExpressionInfo>();

        public ProductCalculator(IExpressionDocument document)
        {
            this.document = document;
        }

        /// <summary>
        /// Ошибки последнего расчета: товар и текст
        /// </summary>
        public List<string> Errors { get; } = new List<string>();

        public void SetExpressions(List<ExpressionInfo> expressionList)
        {
            // A null list is treated as empty.
            expressions = OrderByDependencies(expressionList ?? new List<ExpressionInfo>());
        }

        /// <summary>
        /// Товары вне списка товаров документа (виртуальные товары групп), которые тоже считаются
        /// </summary>
        public void AttachProducts(List<Product> products)
        {
            // Products already attached are skipped; the list is never cleared, so attached
            // products stay for later calls.
            foreach (var product in products.Where(p => !attachedProducts.Contains(p)))
                attachedProducts.Add(product);
        }

        public void Evalute()
        {
            Errors.Clear();
            // Distinct stops a product that is both a document item and attached from being
            // computed twice.
            var products = document.Items.Cast<Product>().Concat(attachedProducts).Distinct().ToList();
            foreach (var product in products)
            {
                if (product.UserFieldsObject == null)
                    continue;
                // Formulas run in dependency order, so a field written by an earlier formula is
                // already updated when a later one reads it.
                foreach (var expressionInfo in expressions.Where(e => !string.IsNullOrWhiteSpace(e.Expression)))
                {
                    // A failing formula is logged and skipped for that product only; its target
                    // field keeps its previous value.
                    try
                    {
                        var expression = ExpressionFactory.CreateExpression(expressionInfo.Expression);
                        foreach (var identifier in ExpressionFactory.GetIdentifiers(expressionInfo.Expression))
                            expression.Parameters[identifier] = UserFieldsHelper.GetData(product.UserFieldsObject, identifier, true);
                        var value = expression.Evaluate();
                        UserFieldsHelper.SetData(product.UserFieldsObject, expressionInfo.GetUserFieldName(), ConvertValue(expressionInfo.GetUserFieldName(), value));
                    }
                    catch (Exception ex)
                    {
                        Errors.Add($"Товар {product.Position}, поле {expressionInfo.GetUserFieldName()}: {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Значение к типу пользовательского поля
        /// </summary>
        private static object ConvertValue(string fieldName, object value)
        {
            var property = UserFieldsHelper.UserFieldsType.GetProperty(fieldName);
            // An unknown field or a null result is stored as is.
            if (property == null || value == null)
                return value;
            // For a nullable property such as int?, the underlying int is used, so ChangeType gets
            // a concrete type.
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Формулы, от которых зависят другие, идут раньше; при циклических ссылках - исходный порядок
        /// </summary>
        private static List<ExpressionInfo> OrderByDependencies(List<ExpressionInfo> list)
        {
            var result = new List<ExpressionInfo>();
            var rest = list.ToList();
            while (rest.Count > 0)
            {
                // A formula is ready when none of its identifiers is the target of another pending
                // formula; e.g. A = B*2 and B = C+1 give B first, then A.
                var ready = rest.Where(e => !ExpressionFactory.GetIdentifiers(e.Expression ?? string.Empty)
                        .Any(id => rest.Any(r => r != e && r.GetUserFieldName() == id)))
                    .ToList();
                // Nothing is ready only on a cycle; the rest keep their original order.
                if (ready.Count == 0)
                {
                    result.AddRange(rest);
                    break;
                }
                result.AddRange(ready);
                rest.RemoveAll(ready.Contains);
            }
            return result;
        }
    }
}
