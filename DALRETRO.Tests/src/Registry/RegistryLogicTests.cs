/*
 * Tests checks in RegistryLogic and the dimension queries that take effect before any SQL runs.
 * Before each test, the static StockContext.DefaultConnection is pointed at an unreachable server,
 * and it is restored after the test. A call that reaches the database therefore fails within the
 * one-second timeout, while a call that returns normally shows that no query was sent.
 */
using System;
using System.Collections.Generic;
using AwesomeAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Registry.Data;
using Sector.Registry.Models;

namespace DALRETRO.Tests.Registry
{
    /// <summary>
    /// Правила RegistryLogic и выборок по ключам сессии, которые срабатывают до обращения к базе.
    /// Строка подключения указывает на закрытый порт 127.0.0.1: любое обращение к базе падает, так
    /// что пустой результат без исключения значит, что запроса не было.
    /// </summary>
    [TestClass]
    public class RegistryLogicTests
    {
        /// <summary>
        /// Holds the process-wide connection string so that Cleanup can put it back for other tests
        /// sharing the same static.
        /// </summary>
        private string savedConnection;

        [TestInitialize]
        public void Init()
        {
            savedConnection = StockContext.DefaultConnection;
            StockContext.DefaultConnection = "Data Source=127.0.0.1,1;Initial Catalog=StockDb;User ID=test;Password=test;Connect Timeout=1";
        }

        [TestCleanup]
        public void Cleanup()
        {
            StockContext.DefaultConnection = savedConnection;
        }

        /// <summary>
        /// A minimal FS part register record with a key and a quantity of 5. Its stamps start at
        /// default values, which the refusal test relies on.
        /// </summary>
        private static FSPartRegistry Record() => new FSPartRegistry
        {
            Dimensions = new FSPartDimension { StoreCode = "S1", NumDT = "N1", GoodyNum = 1, Identifier = "ID" },
            Resources = new FSPartResources { Quantity = 5 },
        };

        [TestMethod]
        public void Post_StampsRecordsWithDocumentDateMonthAndKind()
        {
            var logic = new RegistryManager().CreateFSPartRegistry();
            var record = Record();
            var recorder = Guid.NewGuid();
            var date = new DateTime(2024, 3, 15, 10, 30, 0);

            // Запись в базу здесь не проходит; отметки ставятся до неё.
            Action post = () => logic.Post(date, recorder, MovementKind.Expense, new List<FSPartRegistry> { record },
                "Documents.FSExpense", Guid.NewGuid(), false);
            // The failure must come from the database call, not from argument checks. An
            // ArgumentException would mean validation rejected the input before the record was
            // stamped.
            post.Should().Throw<Exception>().Which.Should().NotBeOfType<ArgumentException>();

            record.CreateDate.Should().Be(date);
            // Period is expected to be the first day of the month after the document date, not the
            // first day of the date's own month.
            record.Period.Should().Be(new DateTime(2024, 4, 1));
            record.RecorderId.Should().Be(recorder);
            record.MovementKind.Should().Be(MovementKind.Expense);
        }

        [TestMethod]
        public void DocumentTableName_OutsideThePattern_IsRefusedBeforeAnyChange()
        {
            var logic = new RegistryManager().CreateFSPartRegistry();
            var record = Record();
            var records = new List<FSPartRegistry> { record };
            var date = new DateTime(2024, 3, 15);
            var id = Guid.NewGuid();

            // Rejected here: a null table name, and names with extra text after the table (a
            // second statement or a trailing comment marker). All five posting and unposting entry
            // points must refuse each of them.
            foreach (var table in new[] { null, "Documents.FSReceipt; DROP TABLE Registries.FSParts", "Documents.FSReceipt --" })
            {
                ((Action)(() => logic.Post(date, id, MovementKind.Receipt, records, table, id, false)))
                    .Should().Throw<ArgumentException>();
                ((Action)(() => logic.Post(id, MovementKind.Receipt, records, table, id, false)))
                    .Should().Throw<ArgumentException>();
                ((Action)(() => logic.PostAndRecalcScoped(records, table, id, date, false, false)))
                    .Should().Throw<ArgumentException>();
                ((Action)(() => logic.Unpost(date, id, table, id)))
                    .Should().Throw<ArgumentException>();
                ((Action)(() => logic.UnpostAndRecalcScoped(date, id, table, id, date)))
                    .Should().Throw<ArgumentException>();
            }

            // The record keeps its default RecorderId and Period, which shows the table name is
            // checked before any record is stamped.
            record.RecorderId.Should().Be(Guid.Empty);
            record.Period.Should().Be(default(DateTime));
        }

        [TestMethod]
        public void EmptyKeyLists_ReturnWithoutQuery()
        {
            var session = Guid.NewGuid();
            var date = new DateTime(2024, 3, 31);

            // With empty lists, these bulk inserts must return without opening a connection; any
            // attempt to connect would throw here.
            CSDimensionsLogic.BulkInsertFSDimensions(new List<FSDimension>());
            FSDimensionsLogic.BulkInsertFSDimensions(new List<FSDimension>());

            CSDimensionsLogic.GetRelevantMovementData(session, "S1", null, date).Should().BeEmpty();
            CSDimensionsLogic.GetRelevantMovementData(session, "S1", new List<string>(), date).Should().BeEmpty();
            CSDimensionsLogic.GetMovementDataByDtNumbers(session, null, date).Should().BeEmpty();
            // A list that holds only blank or null numbers counts as empty, so no query is made,
            // just as for a null list.
            CSDimensionsLogic.GetMovementDataByDtNumbers(session, new List<string> { " ", null, "" }, date).Should().BeEmpty();
        }
    }
}
