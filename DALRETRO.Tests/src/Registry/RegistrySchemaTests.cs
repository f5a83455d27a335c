/*
 * Checks the SQL scripts embedded in the StockContext assembly against the store model that
 * StockContext builds in OnModelCreating, without a database. The model is flattened into a map
 * from "schema.table" to column names. Regular expressions then pull out the columns each
 * CalculateTotal script names and the INSERT statements it runs. A second test feeds a hand-built
 * EF-style LIKE command to FullTextSearchInterceptor and checks the rewritten text and parameter.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AwesomeAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Registry.Data;
using Sector.Registry.Extensions;

namespace DALRETRO.Tests.Registry
{
    /// <summary>
    /// Схема Registries, как её строит модель EF StockContext (без базы), против процедур
    /// Registries.&lt;Name&gt;RegistryCalculateTotal, и полнотекстовый поиск по регистру.
    /// </summary>
    [TestClass]
    public class RegistrySchemaTests
    {
        /// <summary>
        /// Даёт вызвать OnModelCreating контекста.
        /// </summary>
        private sealed class ModelProbe : StockContext
        {
            /// <summary>
            /// The unreachable address only satisfies the base constructor; Build never opens a
            /// connection.
            /// </summary>
            public ModelProbe() : base("Data Source=127.0.0.1,1") { }

            /// <summary>
            /// Runs the context's own OnModelCreating on a fresh builder and builds it against the
            /// SqlClient 2008 provider manifest, which gives the store schema offline.
            /// </summary>
            public DbModel Build()
            {
                var builder = new DbModelBuilder();
                OnModelCreating(builder);
                return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
            }
        }

        [TestMethod]
        public void CalculateTotalProcedures_UseOnlyColumnsOfTheModel()
        {
            Dictionary<string, HashSet<string>> tables;
            using (var probe = new ModelProbe())
            {
                tables = probe.Build().StoreModel.Container.EntitySets
                    .ToDictionary(s => s.Schema + "." + s.Table, s => new HashSet<string>(s.ElementType.Properties.Select(p => p.Name)));
            }

            var assembly = typeof(StockContext).Assembly;
            var scripts = assembly.GetManifestResourceNames().Where(n => n.EndsWith("RegistryCalculateTotal.sql")).ToList();
            // The fifth dot-separated part of each resource name is the script's base name, and
            // exactly these four scripts are expected.
            scripts.Select(n => n.Split('.')[4]).Should().BeEquivalentTo(
                "PartRegistryCalculateTotal", "DetailPartRegistryCalculateTotal",
                "FSPartRegistryCalculateTotal", "CSPartRegistryCalculateTotal");

            foreach (var script in scripts)
            {
                string sql;
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(script)))
                    sql = reader.ReadToEnd();

                // The family name comes from the CREATE PROCEDURE header. The register table is
                // that name plus "s", and its turnovers table is that name plus "Turnovers".
                var family = Regex.Match(sql, @"CREATE PROCEDURE \[Registries\]\.\[(\w+)RegistryCalculateTotal\]").Groups[1].Value;
                var registry = tables["Registries." + family + "s"];
                var turnovers = tables["Registries." + family + "Turnovers"];

                // Collects each bracketed column name with one of the four prefixes, once.
                // Dimensions_ and Resources_ columns must exist in the register table, and
                // Receipt_ and Expense_ columns in the turnovers table.
                var used = Regex.Matches(sql, @"\[((?:Dimensions|Resources|Receipt|Expense)_\w+)\]").Cast<Match>()
                    .Select(m => m.Groups[1].Value).Distinct().ToList();
                foreach (var column in used.Where(c => c.StartsWith("Dimensions_") || c.StartsWith("Resources_")))
                    registry.Should().Contain(column, script);
                foreach (var column in used.Where(c => c.StartsWith("Receipt_") || c.StartsWith("Expense_")))
                    turnovers.Should().Contain(column, script);

                // Каждое измерение и ресурс регистра попадает в итоги.
                registry.Where(c => c.StartsWith("Dimensions_") || c.StartsWith("Resources_"))
                    .Should().BeSubsetOf(used, script);

                // Итоги пишутся во все столбцы таблиц остатков и оборотов, по значению на столбец.
                var inserts = Regex.Matches(sql, @"INSERT INTO \[Registries\]\.\[(\w+)\] \(([^)]*)\)\s*SELECT(.*?)\bFROM\b",
                    RegexOptions.Singleline).Cast<Match>().ToList();
                // Exactly two INSERTs are expected, into the turnovers and remains tables. Each
                // must list every column of its target table and select the same number of
                // expressions.
                inserts.Select(m => m.Groups[1].Value).Should().BeEquivalentTo(new[] { family + "Turnovers", family + "Remains" }, script);
                foreach (var insert in inserts)
                {
                    var columns = insert.Groups[2].Value.Split(',').Select(c => c.Trim().Trim('[', ']')).ToList();
                    columns.Should().BeEquivalentTo(tables["Registries." + insert.Groups[1].Value], script);
                    TopLevelItems(insert.Groups[3].Value).Should().Be(columns.Count, script);
                }
            }
        }

        /// <summary>
        /// Число выражений списка SELECT: запятые вне скобок плюс один.
        /// </summary>
        private static int TopLevelItems(string selectList)
        {
            // Tracking parenthesis depth keeps commas inside function calls from counting. For
            // example, "a, ISNULL(b, 0), c" has two top-level commas and gives 3.
            int depth = 0, count = 1;
            foreach (var ch in selectList)
            {
                if (ch == '(') depth++;
                else if (ch == ')') depth--;
                else if (ch == ',' && depth == 0) count++;
            }
            return count;
        }

        [TestMethod]
        public void FullTextSearch_TurnsTheContainsIntoFullTextCondition()
        {
            // Так EF6 передаёт TextSearch.Contains(FullTextSearchInterceptor.Search("болт m10_x")):
            // LIKE с экранированием ~ и значением в %.
            var command = new SqlCommand(
                "SELECT [Extent1].[Id] FROM [Registries].[FSParts] AS [Extent1] " +
                "WHERE [Extent1].[TextSearch] LIKE @p__linq__0 ESCAPE N'~'");
            // The parameter is built the way the command above expects a LIKE pattern: ~ before
            // each underscore and % on both sides. The interceptor has to undo that escaping.
            var search = FullTextSearchInterceptor.Search("болт m10_x");
            command.Parameters.AddWithValue("p__linq__0", "%" + search.Replace("_", "~_") + "%");

            var interceptor = new FullTextSearchInterceptor();
            interceptor.ReaderExecuting(command, null);

            command.CommandText.Should().EndWith("WHERE CONTAINS([Extent1].[TextSearch], @p__linq__0)");
            // Each word becomes a quoted prefix term ending in *, the terms are joined with AND,
            // and m10_x keeps its plain underscore.
            command.Parameters[0].Value.Should().Be("\"болт*\" AND \"m10_x*\"");

            // Второй перехватчик (регистрация идёт на каждый вызов ConfigureContainer) ничего не меняет.
            interceptor.ReaderExecuting(command, null);
            command.CommandText.Should().EndWith("WHERE CONTAINS([Extent1].[TextSearch], @p__linq__0)");
        }
    }
}
