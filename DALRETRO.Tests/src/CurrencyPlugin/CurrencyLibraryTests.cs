/*
 * Tests WebWorker.SaveFromWeb, which fetches national bank rates and writes them through LINQ to
 * SQL, and the loading of the currency plug-in. Init saves the static feed URLs, builds the tables
 * in in-memory SQLite and fills the currency catalog. It then sets the static Database.context
 * that WebWorker writes through. Each test points a feed URL at a BankServer, calls SaveFromWeb
 * and compares the rate rows. The DataContext reaches SQLite through TSqlOnSqlite, which rewrites
 * T-SQL TOP into LIMIT and wraps transactions. Cleanup restores the URLs, clears the context and
 * closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AwesomeAssertions;
using CurrencyExtension;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;
using Microsoft.Data.Sqlite;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.CurrencyPlugin
{
    /// <summary>
    /// Курсы валют плагина CurrencyLibrary: загрузка с сайта нацбанка (сервер поднимается тестом на
    /// 127.0.0.1) с записью в базу и загрузка плагина из папки Currency. Вместо SQL Server LINQ to
    /// SQL работает с SQLite в памяти. CurrencyAdapter (выбор курса по дате) реализует
    /// ICurrencyConnector с WPF-типом UserControl и под Mono не загружается: здесь не проверяется.
    /// </summary>
    [TestClass]
    public class CurrencyLibraryTests
    {
        /// <summary>
        /// New ids for each test process. Tests only compare them with each other, so their values
        /// never matter.
        /// </summary>
        private static readonly Guid KztId = Guid.NewGuid();
        private static readonly Guid KgsId = Guid.NewGuid();
        private static readonly Guid UsdId = Guid.NewGuid();
        private static readonly Guid EurId = Guid.NewGuid();
        private static readonly Guid CnyId = Guid.NewGuid();

        private SqliteConnection sqlite;
        private string kzUrl, kgWeeklyUrl, kgDailyUrl;

        /// <summary>
        /// One object answers both the country-program query and the proxy query that SaveFromWeb
        /// and CurrencyConnector take. A null proxy means no proxy is given.
        /// </summary>
        private class Country : IRequestCountryProgram, IProxy
        {
            public CountryProgram Program;
            public CountryProgram GetCountryProgram() => Program;
            public IWebProxy GetWebProxy() => null;
        }

        [TestInitialize]
        public void Init()
        {
            // The feed URLs are static and tests redirect them to the local server, so they are
            // saved here and restored in Cleanup.
            kzUrl = WebWorker.KZRatesUrl;
            kgWeeklyUrl = WebWorker.KGWeeklyRatesUrl;
            kgDailyUrl = WebWorker.KGDailyRatesUrl;

            // The connection stays open for the whole test, because an in-memory SQLite database
            // is dropped when its connection closes.
            sqlite = new SqliteConnection("Data Source=:memory:");
            sqlite.Open();
            using (var cmd = sqlite.CreateCommand())
            {
                // The tables go into an attached database named Catalogs, so names qualified as
                // Catalogs.Currencies resolve in SQLite. BaseQty is TEXT because
                // Microsoft.Data.Sqlite stores decimal values as text.
                cmd.CommandText = "ATTACH DATABASE ':memory:' AS Catalogs;" +
                                  "CREATE TABLE Catalogs.Currencies (ID BLOB PRIMARY KEY, Code TEXT, Alpha3 TEXT, OrderView INTEGER, IsEnabled INTEGER, IsDeleted INTEGER);" +
                                  "CREATE TABLE Catalogs.CurrencyRates (ID BLOB PRIMARY KEY, EventDate TEXT, CurrencyForeignID BLOB, ForeignQty INTEGER, CurrencyBaseID BLOB, BaseQty TEXT, IsManual INTEGER);";
                cmd.ExecuteNonQuery();
            }
            // Database.context is static and WebWorker works through it, so each test gets a fresh
            // context over its own database.
            Database.context = new DataModelDataContext(new TSqlOnSqlite(sqlite));
            // The catalog holds KZT, KGS, USD, EUR and CNY. Rates for any other code, such as XDR,
            // have no currency to attach to.
            Database.context.Currencies.InsertAllOnSubmit(new[]
            {
                new Currencies { ID = KztId, Code = "398", Alpha3 = "KZT", OrderView = 1, IsEnabled = true, IsDeleted = false },
                new Currencies { ID = KgsId, Code = "417", Alpha3 = "KGS", OrderView = 2, IsEnabled = true, IsDeleted = false },
                new Currencies { ID = UsdId, Code = "840", Alpha3 = "USD", OrderView = 3, IsEnabled = true, IsDeleted = false },
                new Currencies { ID = EurId, Code = "978", Alpha3 = "EUR", OrderView = 4, IsEnabled = true, IsDeleted = false },
                new Currencies { ID = CnyId, Code = "156", Alpha3 = "CNY", OrderView = 5, IsEnabled = true, IsDeleted = false },
            });
            Database.context.SubmitChanges();
        }

        [TestCleanup]
        public void Cleanup()
        {
            WebWorker.KZRatesUrl = kzUrl;
            WebWorker.KGWeeklyRatesUrl = kgWeeklyUrl;
            WebWorker.KGDailyRatesUrl = kgDailyUrl;
            Database.context = null;
            sqlite.Dispose();
        }

        [TestMethod]
        public void SaveFromWeb_KzFeedReplacesRatesOfThatDayInTenge()
        {
            var date = new DateTime(2024, 3, 5);
            // A manual USD rate of 400 on the test day must be replaced. The rate of 469 on the
            // day before must survive untouched.
            Database.context.CurrencyRates.InsertAllOnSubmit(new[]
            {
                new CurrencyRates { ID = Guid.NewGuid(), EventDate = date, CurrencyForeignID = UsdId, ForeignQty = 1, CurrencyBaseID = KztId, BaseQty = 400m, IsManual = true },
                new CurrencyRates { ID = Guid.NewGuid(), EventDate = date.AddDays(-1), CurrencyForeignID = UsdId, ForeignQty = 1, CurrencyBaseID = KztId, BaseQty = 469m, IsManual = false },
            });
            Database.context.SubmitChanges();
            using (var bank = new BankServer(new Dictionary<string, string>
                   {
                       ["/rss/get_rates.cfm"] = "<?xml version=\"1.0\" encoding=\"utf-8\"?><rates>" +
                           "<item><fullname>ДОЛЛАР США</fullname><title>USD</title><description>470.53</description><quant>1</quant></item>" +
                           "<item><fullname>ЮАНЬ</fullname><title>CNY</title><description>65.2</description><quant>10</quant></item>" +
                           "</rates>"
                   }))
            {
                // The URL ends in "fdate=", so the requested date is appended to it. The check
                // below shows the format dd.MM.yyyy, as in 05.03.2024.
                WebWorker.KZRatesUrl = bank.Root + "rss/get_rates.cfm?fdate=";
                var country = new Country { Program = CountryProgram.KZT };

                WebWorker.SaveFromWeb(date, country, country);

                // Equal on the list proves that exactly one request was made.
                bank.Requests.Should().Equal("/rss/get_rates.cfm?fdate=05.03.2024");
                // On the day, the manual 400 is gone and only the feed's rows remain, all with
                // IsManual false. CNY keeps quant 10 as ForeignQty and 65.2 as its rate, so the
                // rate is not divided by the quantity.
                Database.context.CurrencyRates.ToList()
                    .Select(r => (r.EventDate, r.CurrencyForeignID, r.ForeignQty, r.CurrencyBaseID, r.BaseQty, r.IsManual))
                    .Should().BeEquivalentTo(new[]
                    {
                        (date.AddDays(-1), UsdId, 1, KztId, 469m, false),
                        (date, UsdId, 1, KztId, 470.53m, false),
                        (date, CnyId, 10, KztId, 65.2m, false),
                    });
            }
        }

        [TestMethod]
        public void SaveFromWeb_KgDailyFeedOverridesWeeklyAndOnlyRatesValidOnTheDateAreKept()
        {
            // The weekly feed is dated 04.03 and gives each rate a ValidFor count. The daily feed,
            // dated 07.03, gives USD only. Values use a decimal comma, so "97,1234" must become
            // 97.1234m.
            using (var bank = new BankServer(new Dictionary<string, string>
                   {
                       ["/XML/weekly.xml"] = "<?xml version=\"1.0\" encoding=\"utf-8\"?><CurrencyRates Name=\"Weekly\" Date=\"04.03.2024\">" +
                           "<Currency ISOCode=\"USD\"><Nominal>1</Nominal><Value>89,1000</Value><ValidFor>6</ValidFor></Currency>" +
                           "<Currency ISOCode=\"EUR\"><Nominal>1</Nominal><Value>97,1234</Value><ValidFor>6</ValidFor></Currency>" +
                           "<Currency ISOCode=\"CNY\"><Nominal>100</Nominal><Value>1240,5</Value><ValidFor>1</ValidFor></Currency>" +
                           "<Currency ISOCode=\"XDR\"><Nominal>1</Nominal><Value>118,3</Value><ValidFor>6</ValidFor></Currency>" +
                           "</CurrencyRates>",
                       ["/XML/daily.xml"] = "<?xml version=\"1.0\" encoding=\"utf-8\"?><CurrencyRates Name=\"Daily\" Date=\"07.03.2024\">" +
                           "<Currency ISOCode=\"USD\"><Nominal>1</Nominal><Value>89,4512</Value></Currency>" +
                           "</CurrencyRates>"
                   }))
            {
                WebWorker.KGWeeklyRatesUrl = bank.Root + "XML/weekly.xml";
                WebWorker.KGDailyRatesUrl = bank.Root + "XML/daily.xml";
                var country = new Country { Program = CountryProgram.KGS };
                var date = new DateTime(2024, 3, 7);

                // For 07.03, USD comes from the daily feed (89.4512, not the weekly 89.1000). EUR
                // comes from the weekly feed, whose ValidFor 6 reaches that day.
                WebWorker.SaveFromWeb(date, country, country);

                // CNY was valid on 04.03 and 05.03 only; XDR is not in the catalog.
                Database.context.CurrencyRates.ToList()
                    .Select(r => (r.EventDate, r.CurrencyForeignID, r.ForeignQty, r.CurrencyBaseID, r.BaseQty))
                    .Should().BeEquivalentTo(new[]
                    {
                        (date, UsdId, 1, KgsId, 89.4512m),
                        (date, EurId, 1, KgsId, 97.1234m),
                    });
            }
        }

        /// <summary>
        /// CurrencyConnector loads Currency\CurrencyLibrary.dll under the application base: the
        /// program's build puts it there, and it comes into the tests' output with the program's.
        /// Under Mono the plug-in's WPF controls cannot load, so GetTypes fails there after the
        /// assembly has been found; the connector type must still be CurrencyAdapter.
        /// </summary>
        [TestMethod]
        public void CurrencyConnector_LoadsPluginFromCurrencyFolder()
        {
            var country = new Country { Program = CountryProgram.KZT };

            try
            {
                // The connector is disposed after the check. The first argument is null here.
                using (var connector = new CurrencyConnector(null, country, country))
                {
                    connector.GetCurrencyConnector().GetType().FullName.Should().Be("CurrencyLibrary.CurrencyAdapter");
                }
            }
            catch (ReflectionTypeLoadException e) when (e.LoaderExceptions.Any(l => l.Message.Contains("PresentationFramework")))
            {
                // ReflectionTypeLoadException.Types holds null for every type that failed to load,
                // so nulls are skipped. Only types that loaded and implement ICurrencyConnector
                // are compared.
                e.Types.Where(t => t != null && t.GetInterfaces().Contains(typeof(ICurrencyConnector)))
                    .Select(t => t.FullName).Should().Equal("CurrencyLibrary.CurrencyAdapter");
            }
        }

        /// <summary>
        /// Serves fixed answers by path on 127.0.0.1 and records the requested paths.
        /// </summary>
        private sealed class BankServer : IDisposable
        {
            /// <summary>
            /// Started in the constructor and closed by Dispose. Closing it also ends the Serve
            /// loop.
            /// </summary>
            private readonly HttpListener listener;
            private readonly IDictionary<string, string> answers;
            /// <summary>
            /// Written by the Serve task and read by the test thread, so writes take a lock on the
            /// list.
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            public readonly string Root;

            public BankServer(IDictionary<string, string> answers)
            {
                this.answers = answers;
                listener = LocalHttp.Listen(out string url);
                // Root ends in a slash, so tests append paths without a leading slash.
                Root = url + "/";
                // The serving loop runs in the background and is not awaited. Its end comes from
                // Dispose closing the listener.
                Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once the listener is closed, and the loop returns
                    // quietly instead of failing the task.
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // The record keeps the query string, as in "?fdate=05.03.2024". The answer
                    // lookup below uses only the path, so answers are keyed without a query.
                    lock (Requests) Requests.Add(context.Request.Url.PathAndQuery);
                    if (answers.TryGetValue(context.Request.Url.AbsolutePath, out var answer))
                    {
                        var bytes = Encoding.UTF8.GetBytes(answer);
                        context.Response.ContentType = "text/xml; charset=utf-8";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        // Paths with no answer get 404 and an empty body.
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Hands LINQ to SQL's T-SQL to SQLite: "SELECT TOP (n) ..." becomes "SELECT ... LIMIT n".
        /// </summary>
        private sealed class TSqlOnSqlite : DbConnection
        {
            private readonly SqliteConnection inner;

            public TSqlOnSqlite(SqliteConnection inner)
            {
                this.inner = inner;
            }

            /// <summary>
            /// Every member here passes straight to the SQLite connection. Only transactions and
            /// commands are wrapped.
            /// </summary>
            public override string ConnectionString { get => inner.ConnectionString; set => inner.ConnectionString = value; }
            public override string Database => inner.Database;
            public override string DataSource => inner.DataSource;
            public override string ServerVersion => inner.ServerVersion;
            public override ConnectionState State => inner.State;
            public override void ChangeDatabase(string databaseName) => inner.ChangeDatabase(databaseName);
            public override void Close() => inner.Close();
            public override void Open() => inner.Open();
            // SQLite takes no part in System.Transactions: statements inside a TransactionScope run at once.
            public override void EnlistTransaction(System.Transactions.Transaction transaction) { }
            /// <summary>
            /// The requested isolation level is ignored, and the SQLite transaction is always
            /// opened as Serializable. The wrapper reports this object as its connection.
            /// </summary>
            protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new Transaction(inner.BeginTransaction(IsolationLevel.Serializable), this);
            /// <summary>
            /// Each command is wrapped so that its CommandText goes through the TOP rewrite and its
            /// connection is reported as this wrapper.
            /// </summary>
            protected override DbCommand CreateDbCommand() => new Command(inner.CreateCommand(), this);

            private sealed class Command : DbCommand
            {
                /// <summary>
                /// Anchored at the start of the text, so only a TOP that opens the statement is
                /// rewritten. A TOP inside a subquery stays as it is.
                /// </summary>
                private static readonly Regex Top = new Regex(@"^SELECT TOP \((\d+)\) ");
                private readonly SqliteCommand inner;
                private readonly DbConnection owner;
                private Transaction transaction;

                public Command(SqliteCommand inner, DbConnection owner)
                {
                    this.inner = inner;
                    this.owner = owner;
                }

                public override string CommandText
                {
                    get => inner.CommandText;
                    set
                    {
                        var top = Top.Match(value);
                        // Example: "SELECT TOP (1) [t0].[ID] FROM x" becomes "SELECT [t0].[ID]
                        // FROM x LIMIT 1". Text without a leading TOP passes unchanged.
                        inner.CommandText = top.Success ? Top.Replace(value, "SELECT ") + " LIMIT " + top.Groups[1].Value : value;
                    }
                }

                public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
                public override CommandType CommandType { get => inner.CommandType; set => inner.CommandType = value; }
                public override bool DesignTimeVisible { get; set; }
                public override UpdateRowSource UpdatedRowSource { get; set; }
                /// <summary>
                /// Setting the connection is ignored. The command always reports the wrapper that
                /// created it.
                /// </summary>
                protected override DbConnection DbConnection { get => owner; set { } }
                protected override DbParameterCollection DbParameterCollection => inner.Parameters;
                /// <summary>
                /// The wrapper transaction is unwrapped to its SqliteTransaction, so the inner
                /// command joins it. Null clears it on both.
                /// </summary>
                protected override DbTransaction DbTransaction { get => transaction; set { transaction = (Transaction)value; inner.Transaction = transaction?.Inner; } }
                public override void Cancel() => inner.Cancel();
                public override int ExecuteNonQuery() => inner.ExecuteNonQuery();
                public override object ExecuteScalar() => inner.ExecuteScalar();
                public override void Prepare() => inner.Prepare();
                protected override DbParameter CreateDbParameter() => inner.CreateParameter();
                /// <summary>
                /// Readers come straight from SQLite, and the DataContext maps their columns.
                /// </summary>
                protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => inner.ExecuteReader(behavior);
            }

            private sealed class Transaction : DbTransaction
            {
                /// <summary>
                /// Public so that Command can hand the inner transaction on to its SqliteCommand.
                /// </summary>
                public readonly SqliteTransaction Inner;
                private readonly DbConnection owner;

                public Transaction(SqliteTransaction inner, DbConnection owner)
                {
                    Inner = inner;
                    this.owner = owner;
                }

                public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
                protected override DbConnection DbConnection => owner;
                public override void Commit() => Inner.Commit();
                public override void Rollback() => Inner.Rollback();
            }
        }
    }
}
