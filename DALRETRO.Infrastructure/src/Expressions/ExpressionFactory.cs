/*
 * Evaluates NCalc formulas over imported table rows and lists the identifiers a formula uses.
 * CreateExpression attaches two handlers to each expression. One resolves identifiers to cells of
 * the DataRow stored under "row". The other supplies CONCAT, INT, SUBSTR and STARTWITH.
 * GetIdentifiers parses a formula and walks its syntax tree through ExtractIdentifiers to collect
 * every distinct identifier name. The caller can use these names to learn which columns a formula
 * reads before evaluating it.
 */
using NCalc;
using NCalc.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.Infrastructure.Expressions
{
    /// <summary>
    /// Builds NCalc expressions for calculated values. Adds the CONCAT, INT, SUBSTR and STARTWITH
    /// functions. An import expression reads its identifiers ([A], [B] ...) as the columns of the
    /// data row put under "row" in Parameters; parameters given by name are used as they are.
    /// </summary>
    public static partial class ExpressionFactory
    {
        private static bool IsDynamicField(string name)
        {
            // Only the first character is compared, so "$A" counts as dynamic and "A$" does not.
            return name.Substring(0, 1) == "$";
        }

        private static string GetCleanName(string name)
        {
            // Drops exactly one leading character, so "$Price" becomes "Price".
            return name.Substring(1);
        }

        /// <summary>
        /// Used only by INT. With "." as the decimal separator, a value such as "12.5" parses to
        /// 12.5 whatever the machine's culture is.
        /// </summary>
        static NumberFormatInfo numberFormat = new NumberFormatInfo()
        {
            CurrencyDecimalSeparator = ".",
            NumberDecimalSeparator = ".",
            PercentDecimalSeparator = "."
        };

        /// <summary>
        /// An expression over the cells of an import table row: the caller puts the DataRow
        /// under "row" in Parameters before Evaluate. An empty cell reads as "".
        /// </summary>
        public static Expression CreateExpression(string expressionStr)
        {
            var expression = new Expression(expressionStr);
            expression.EvaluateFunction += ex_EvaluateFunction;
            expression.EvaluateParameter += (name, args) =>
            {
                // A missing key or a value that is not a DataRow both give null here, and the
                // handler then leaves the identifier unresolved.
                var row = expression.Parameters.ContainsKey("row") ? expression.Parameters["row"] as DataRow : null;
                if (row == null || !row.Table.Columns.Contains(name))
                    return;

                // The identifier is used as the column name, so [A] reads column "A" of the row.
                var value = row[name];
                var cell = value as CellDataType;
                // A CellDataType cell yields its string form, and a null StrValue becomes "". A
                // plain value is passed through, and DBNull becomes "" so that string functions
                // receive text.
                if (cell != null)
                    args.Result = cell.StrValue ?? string.Empty;
                else
                    args.Result = value == null || value == DBNull.Value ? string.Empty : value;
            };
            return expression;
        }

        private static string Concatenate(FunctionArgs args)
        {
            StringBuilder sb = new StringBuilder();
            // Arguments are evaluated left to right. StringBuilder.Append ignores a null result,
            // so CONCAT('a', null-valued, 'b') gives "ab".
            foreach (var exp in args.Parameters)
            {
                sb.Append(exp.Evaluate());
            }
            return sb.ToString();
        }

        private static void ex_EvaluateFunction(string name, FunctionArgs args)
        {
            // Only CONCAT is matched case-insensitively; INT, SUBSTR and STARTWITH must be written
            // in upper case.
            if (name.ToUpper() == "CONCAT")
            {
                args.Result = Concatenate(args);
            }
            if (name == "INT")
            {
                var arg = args.Parameters[0].Evaluate();
                String arg2 = arg == null ? "" : arg.ToString();
                arg2 = arg2.Trim().Replace(',', '.').Replace("\u00A0", "").Replace(" ", "").TrimEnd('\u0002');
                // The result is a double and keeps its fractional part: INT('12,75') gives 12.75.
                args.Result = Double.Parse(arg2, NumberStyles.Any, numberFormat);
            }
            if (name == "SUBSTR")
            {
                object stringObj = args.Parameters[0].Evaluate();
                object indexObj = args.Parameters[1].Evaluate();
                object lengthObj = args.Parameters[2].Evaluate();

                String str = stringObj == null ? "" : stringObj.ToString();
               
                int index = Convert.ToInt32(indexObj);
                int length = Convert.ToInt32(lengthObj);

                // A slice that runs past the end gives "" instead of a shorter string.
                // SUBSTR('abcdef', 2, 3) gives "cde", while SUBSTR('abc', 2, 3) checks 3 < 5 and
                // gives "".
                if (str.Length < index + length)
                {
                    args.Result = "";
                    return;
                }

                args.Result = str.Substring(index, length);
            }
            if (name == "STARTWITH")
            {
                object textValue = args.Parameters[0].Evaluate();
                object prefixValue = args.Parameters[1].Evaluate();

                // Null arguments become "", and every string starts with "", so a null prefix
                // makes STARTWITH true.
                string arg1 = textValue == null ? "" : textValue.ToString();
                string arg2 = prefixValue == null ? "" : prefixValue.ToString();

                // Uses the single-argument string.StartsWith, which compares according to the
                // current culture.
                args.Result = arg1.StartsWith(arg2);
            }
        }

        public static List<string> GetIdentifiers(string expression)
        {
            List<string> identifiers = new List<string>();
            // Any exception from parsing is swallowed, so a malformed formula yields an empty list
            // and no error.
            try
            {
                ExtractIdentifiers(Expression.Compile(expression, true), identifiers);
            }
            catch { }
            return identifiers;
        }

        /// <summary>
        /// Recurses through unary, binary, ternary and function nodes. Only Identifier leaves are
        /// collected, in order of first appearance and without duplicates. Constant values add
        /// nothing, and neither do function names, only the function arguments.
        /// </summary>
        public static void ExtractIdentifiers(LogicalExpression expression, List<string> identifiers)
        {
            if (expression is UnaryExpression)
            {
                ExtractIdentifiers((expression as UnaryExpression).Expression, identifiers);
            }
            else if (expression is BinaryExpression)
            {
                BinaryExpression binaryExpression = (expression as BinaryExpression);
                ExtractIdentifiers(binaryExpression.LeftExpression, identifiers);
                ExtractIdentifiers(binaryExpression.RightExpression, identifiers);
            }
            else if (expression is TernaryExpression)
            {
                TernaryExpression ternaryExpression = (expression as TernaryExpression);
                ExtractIdentifiers(ternaryExpression.LeftExpression, identifiers);
                ExtractIdentifiers(ternaryExpression.MiddleExpression, identifiers);
                ExtractIdentifiers(ternaryExpression.RightExpression, identifiers);
            }
            else if (expression is Function)
            {
                LogicalExpression[] expressions = (expression as Function).Expressions;
                if (expressions != null && expressions.Length > 0)
                {
                    for (int i = 0; i < expressions.Length; i++)
                    {
                        ExtractIdentifiers(expressions[i], identifiers);
                    }
                }
            }
            else if (expression is Identifier)
            {
                Identifier identifier = (expression as Identifier);
                if (!identifiers.Contains(identifier.Name)) identifiers.Add(identifier.Name);
            }


        }
    }
}
