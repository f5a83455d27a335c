using System;
using System.Reflection;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using NCalc;

namespace DALRETRO.Infrastructure.Expressions
{
    public static partial class ExpressionFactory
    {
        /// <summary>
        /// An expression over a goods line: the caller puts the Product under "Product" in
        /// Parameters before Evaluate. Every other identifier is read as the product's property of
        /// that name, else as its user field; dates read as "dd.MM.yyyy" text, booleans as
        /// "Да"/"Нет", an empty numeric user field as 0.
        /// </summary>
        public static Expression CreateSpecificationExpression(string expressionStr)
        {
            var expression = new Expression(expressionStr);
            expression.EvaluateFunction += ex_EvaluateFunction;
            expression.EvaluateParameter += (name, args) =>
            {
                var product = (Product)expression.Parameters["Product"];
                object value;
                var property = typeof(Product).GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.GetIndexParameters().Length == 0)
                    value = property.GetValue(product, null);
                else if (product.UserFieldsObject != null)
                    value = UserFieldsHelper.GetData(product.UserFieldsObject, name, true);
                else
                    value = null;

                if (value is DateTime date)
                    value = date.ToString("dd.MM.yyyy");
                else if (value is bool flag)
                    value = flag ? "Да" : "Нет";

                args.Result = value;
            };
            return expression;
        }
    }
}
