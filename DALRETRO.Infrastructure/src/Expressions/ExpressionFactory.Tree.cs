using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Models.Vsklad;
using NCalc;
using System;

namespace DALRETRO.Infrastructure.Expressions
{
    public static partial class ExpressionFactory
    {
        /// <summary>
        /// An expression over the tree node of a Vsklad product: the caller puts the Product under
        /// "Product" in Parameters before Evaluate; every other identifier is read as a column of
        /// that product's node.
        /// </summary>
        public static Expression CreateExpression(string expressionStr, TreeListControl tree, TreeListView view)
        {
            var expression = new Expression(expressionStr);
            expression.EvaluateFunction += ex_EvaluateFunction;
            expression.EvaluateParameter += (name, args) =>
            {
                // The caller must put a Product under "Product" in Parameters before Evaluate;
                // every other identifier is read as a column of that product's node.
                var product = (Product)expression.Parameters["Product"];
                var node = view.GetNodeByContent(product);

                var value = view.GetNodeValue(node, name);
                if (value != null)
                {
                    // Dates become "dd.MM.yyyy" text and booleans become "Да"/"Нет", so
                    // comparisons and CONCAT see the text shown in the tree.
                    if (value.GetType() == typeof(DateTime))
                        value = ((DateTime)value).ToString("dd.MM.yyyy");
                    else if (value.GetType() == typeof(DateTime?))
                        value = ((DateTime?)value).Value.ToString("dd.MM.yyyy");
                    else if (value.GetType() == typeof(bool))
                        value = (bool)value ? "Да" : "Нет";
                }

                args.Result = value;
            };
            return expression;
        }
    }
}
