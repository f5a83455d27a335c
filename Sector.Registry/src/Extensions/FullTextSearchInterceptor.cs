using System;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sector.Registry.Extensions
{
    /// <summary>
    /// Turns a LINQ Contains on a value made by Search into a SQL Server full-text CONTAINS.
    /// EF6 sends column.Contains(value) as "column LIKE @p ESCAPE N'~'" with @p = "%value%"; when
    /// @p carries the Search marker, the LIKE is replaced by CONTAINS(column, @p) and @p by a
    /// full-text condition that asks for every word of the text as a word prefix. The column needs
    /// a full-text index.
    /// </summary>
    public class FullTextSearchInterceptor : IDbCommandInterceptor
    {
        /// <summary>
        /// Holds none of the characters EF6 escapes in LIKE patterns (~ % _ [).
        /// </summary>
        private const string Marker = "-FTS-";

        /// <summary>
        /// Marks the text for the interceptor; the result is meant for TextSearch.Contains(...).
        /// </summary>
        public static string Search(string value)
        {
            return Marker + value;
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            Rewrite(command);
        }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            Rewrite(command);
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
        }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
        }

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
        }

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
        }

        /// <summary>
        /// Rewrites every marked LIKE parameter of the command. A command without the marker is
        /// left as it is, so the rewrite may run more than once.
        /// </summary>
        private static void Rewrite(DbCommand command)
        {
            foreach (DbParameter parameter in command.Parameters)
            {
                var value = parameter.Value as string;
                if (value == null || !value.Contains(Marker))
                    continue;

                // "%-FTS-text%" with EF's ~ escapes: take the text back out.
                var text = value.Trim('%');
                text = text.Substring(text.IndexOf(Marker, StringComparison.Ordinal) + Marker.Length);
                text = Regex.Replace(text, "~(.)", "$1");

                var words = text.Replace("\"", " ")
                    .Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    // Nothing to look for: the LIKE stays and matches every row with text.
                    parameter.Value = "%";
                    continue;
                }

                var name = parameter.ParameterName.StartsWith("@") ? parameter.ParameterName : "@" + parameter.ParameterName;
                var like = new Regex(@"(\[[^\]]+\]\.\[[^\]]+\])\s+LIKE\s+" + Regex.Escape(name) + @"\s+ESCAPE\s+N?'~'",
                    RegexOptions.IgnoreCase);
                command.CommandText = like.Replace(command.CommandText, "CONTAINS($1, " + name + ")");
                parameter.Value = string.Join(" AND ", words.Select(w => "\"" + w + "*\""));
                parameter.Size = 4000;
            }
        }
    }
}
