/*
 * Integration tests that write receipt and expense rows for one dedicated store directly into the
 * FSParts registry table. Each test then calls DataProviderFS.GetElectrovozReportItems for June
 * 2035 on that store and checks the report rows it builds. InsertPart writes each row on its own
 * connection, separately from the provider's query. TestStoreCode is the shared key: the inserted
 * rows, the FreeStore handed to the provider and the delete in Cleanup all use it. Cleanup runs
 * after every test and clears the store, so the tests rely on it being empty when each one starts.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.AppServices.Reports.FS;
using DALRETRO.Domain.Models.Catalogs;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.FS
{
    /// <summary>
    /// Фейковые данные для проверки <see cref="DataProviderFS.GetElectrovozReportItems"/> с реального провайдера данных
    /// (склад «TSTELVZ», период 06.2035 — заведомо пустой; все вставки удаляются в Cleanup).
    /// </summary>
    [TestClass]
    public class ElectrovozReportFakeDataTests : BaseDbTest
    {
        /// <summary>
        /// Links the test data together: every inserted row gets it as Dimensions_StoreCode,
        /// TestStore carries it as Code, and DeleteTestRows removes rows by it.
        /// </summary>
        private const string TestStoreCode = "TSTELVZ";

        /// <summary>
        /// The report period is June 2035. Each test dates its rows before or inside it relative to
        /// PeriodBegin to choose which balance and expense columns they feed.
        /// </summary>
        private static readonly DateTime PeriodBegin = new DateTime(2035, 6, 1);
        private static readonly DateTime PeriodEnd   = new DateTime(2035, 6, 30);

        /// <summary>
        /// Passed to the provider as the store filter. Its Code must equal TestStoreCode, or the
        /// report would not include the inserted rows.
        /// </summary>
        private static readonly FreeStore TestStore = new FreeStore
        {
            Code         = TestStoreCode,
            Name         = "Тестовый склад ElectrovozReport",
            FreeStoreType = FreeStoreType.SS
        };

        /// <summary>
        /// MSTest runs this after each test, including failed ones, so rows inserted by one test do
        /// not appear in the next one's report.
        /// </summary>
        [TestCleanup]
        public void Cleanup() => DeleteTestRows();

        // ------------------------------------------------------------------ формат вывода

        [TestMethod]
        public void ReceiptOnly_NoPeriodExpenses_YieldsOneRowWithEmptyExpenseColumns()
        {
            // Приход 100 шт., цена 500/шт. Расходов нет.
            // Остаток на 30.06.2035 = 100 − 0 = 100 ≠ 0 → строка должна попасть в отчёт.
            InsertPart(0, new DateTime(2035, 6, 15), "TEST/150635/0000001", 1, "ELV-A",
                       qty: 100m, netto: 500m, customCost: 12000m,
                       procedure: 3, unitCode: "ШТ", tnvedCode: "8501109900",
                       name: "Двигатель тяговый");

            // The provider reads back the rows InsertPart has already written. Here that is one
            // receipt dated 15.06 with no expense against it.
            var rows = new DataProviderFS().GetElectrovozReportItems(PeriodBegin, PeriodEnd, TestStore);

            Assert.AreEqual(1, rows.Count, "Приход без расходов → одна строка.");

            var row = rows[0];
            Assert.AreEqual("TEST/150635/0000001", row.ReceiptNumDT,          "ReceiptNumDT");
            Assert.AreEqual(1,                     row.ReceiptGoodyNum,       "ReceiptGoodyNum");
            // The row was stored with procedure 3, and the test expects the report to present it
            // as "ИМ-78".
            Assert.AreEqual("ИМ-78",               row.ReceiptProcedure,      "ReceiptProcedure");
            Assert.AreEqual("ELV-A",               row.Identifier,            "Identifier");
            Assert.AreEqual("Двигатель тяговый",   row.Name,                  "Name");
            Assert.AreEqual("8501109900",          row.TnvedCode,             "TnvedCode");
            Assert.AreEqual(100m,                  row.ReceiptQty,            "ReceiptQty");
            Assert.AreEqual(500m,                  row.ReceiptNetto,          "ReceiptNetto");
            Assert.AreEqual(12000m,                row.ReceiptCustomsCost,    "ReceiptCustomsCost");
            Assert.IsNull(row.ExpenseNumDT,        "ExpenseNumDT должен быть null");
            Assert.IsNull(row.ExpenseDate,         "ExpenseDate должна быть null");
            Assert.IsNull(row.ExpenseQty,          "ExpenseQty должен быть null");
            // The start-of-period balance is 0, not 100, because the receipt dated 15.06 falls
            // after PeriodBegin and is not counted on 01.06.
            Assert.AreEqual(0m,    row.QtyOstatokOnDate,     "QtyOstatokOnDate = 0");
            // With no expense row there is no balance after an expense, so this column stays null
            // rather than showing 100.
            Assert.IsNull(row.QtyOstatokAfterExpense, "Нет закрывающей ДТ → null");
        }

        [TestMethod]
        public void OneExpenseInPeriod_YieldsOneRowWithCorrectBalance()
        {
            // Приход 80 шт., расход 30 шт.
            // После расхода остаток = 80 − 30 = 50 ≠ 0 → строка.
            var expenseDate = new DateTime(2035, 6, 20);

            InsertPart(0, new DateTime(2035, 6, 10), "TEST/100635/0000002", 2, "ELV-B",
                       qty: 80m, netto: 400m, customCost: 9600m,
                       procedure: 3, unitCode: "ШТ", tnvedCode: "8501109900",
                       name: "Тяговый агрегат");

            // Expense rows use movementKind 1 and repeat the receipt's NumDT, GoodyNum and
            // Identifier. Their descriptive attributes are left empty, and the expense declaration
            // and procedure go into the Expense attributes.
            InsertPart(1, expenseDate, "TEST/100635/0000002", 2, "ELV-B",
                       qty: 30m, netto: 150m, customCost: 3600m,
                       procedure: 0,
                       unitCode: "", tnvedCode: "", name: "",
                       expenseNumDT: "11111/200635/0000099",
                       expenseProcedure: "ЭК-78");

            var rows = new DataProviderFS().GetElectrovozReportItems(PeriodBegin, PeriodEnd, TestStore);

            Assert.AreEqual(1, rows.Count, "Один расход → одна строка.");

            var row = rows[0];
            Assert.AreEqual(80m,           row.ReceiptQty,            "ReceiptQty = 80");
            Assert.AreEqual("ИМ-78",       row.ReceiptProcedure);
            Assert.AreEqual(expenseDate,   row.ExpenseDate,           "ExpenseDate");
            Assert.AreEqual("11111/200635/0000099", row.ExpenseNumDT, "ExpenseNumDT");
            // The expected value is the report's output for an expense stored with "ЭК-78", not
            // the inserted string itself.
            Assert.AreEqual("7878000",              row.ExpenseProcedure, "ExpenseProcedure");
            Assert.AreEqual(30m,           row.ExpenseQty,            "ExpenseQty = 30");
            Assert.AreEqual(0m,            row.QtyOstatokOnDate,      "QtyOstatokOnDate = 0");
            // Worked: 80 received minus the 30 shipped on 20.06 gives 50.
            Assert.AreEqual(50m,           row.QtyOstatokAfterExpense,"QtyOstatokAfterExpense = 50");
        }

        [TestMethod]
        public void TwoExpenses_YieldTwoRowsWithRunningBalance()
        {
            // Приход 200 шт., расходы 50 и 70 шт.
            // Строка 1: ест.к.д. = 0,   расход 50 → ост. на конец = 150.
            // Строка 2: ест.к.д. = 0,   расход 70 → ост. на конец =  80.
            var expDate1 = new DateTime(2035, 6, 18);
            var expDate2 = new DateTime(2035, 6, 25);

            // One receipt on 05.06 followed by two expenses against the same NumDT, GoodyNum and
            // Identifier, both inside the period.
            InsertPart(0, new DateTime(2035, 6, 5), "TEST/050635/0000003", 3, "ELV-C",
                       qty: 200m, netto: 1000m, customCost: 50000m,
                       procedure: 3, unitCode: "ШТ", tnvedCode: "8501109900",
                       name: "Электродвигатель");

            InsertPart(1, expDate1, "TEST/050635/0000003", 3, "ELV-C",
                       qty: 50m, netto: 250m, customCost: 12500m,
                       procedure: 0, unitCode: "", tnvedCode: "", name: "",
                       expenseNumDT: "22222/180635/0000011",
                       expenseProcedure: "ЭК-78");

            InsertPart(1, expDate2, "TEST/050635/0000003", 3, "ELV-C",
                       qty: 70m, netto: 350m, customCost: 17500m,
                       procedure: 0, unitCode: "", tnvedCode: "", name: "",
                       expenseNumDT: "22222/250635/0000022",
                       expenseProcedure: "ЭК-78");

            // Sorting by ExpenseDate fixes the row order to 18.06 then 25.06, so the index-based
            // asserts below do not depend on the order the provider returns.
            var rows = new DataProviderFS().GetElectrovozReportItems(PeriodBegin, PeriodEnd, TestStore)
                .OrderBy(x => x.ExpenseDate).ToList();

            Assert.AreEqual(2, rows.Count, "Два расхода → две строки.");

            // Данные прихода одинаковы в обеих строках
            Assert.AreEqual(rows[0].ReceiptNumDT,  rows[1].ReceiptNumDT,  "ReceiptNumDT одинаков");
            Assert.AreEqual(200m, rows[0].ReceiptQty, "ReceiptQty строка 1 = 200");
            Assert.AreEqual(200m, rows[1].ReceiptQty, "ReceiptQty строка 2 = 200");

            // Балансы «на начало периода» одинаковы (остаток на 01.06 не меняется внутри одного прихода)
            Assert.AreEqual(0m, rows[0].QtyOstatokOnDate, "QtyOstatokOnDate строка 1 = 0");
            Assert.AreEqual(0m, rows[1].QtyOstatokOnDate, "QtyOstatokOnDate строка 2 = 0");

            // Строка первого расхода
            Assert.AreEqual("22222/180635/0000011", rows[0].ExpenseNumDT);
            Assert.AreEqual(50m, rows[0].ExpenseQty);
            // The balance after an expense is cumulative. It is 200 − 50 = 150 on this row, and
            // the next row continues from it: 150 − 70 = 80.
            Assert.AreEqual(150m, rows[0].QtyOstatokAfterExpense, "После 1-го расхода: 200 − 50 = 150");

            // Строка второго расхода
            Assert.AreEqual("22222/250635/0000022", rows[1].ExpenseNumDT);
            Assert.AreEqual(70m, rows[1].ExpenseQty);
            Assert.AreEqual(80m, rows[1].QtyOstatokAfterExpense, "После 2-го расхода: 200 − 50 − 70 = 80");
        }

        [TestMethod]
        public void ExpenseBeforePeriod_DoesNotCreateExpenseRow_ButReducesBalance()
        {
            // Расход произошёл ДО начала периода (20.05.2035).
            // Строка одна, все колонки расхода — null,
            // в остатке на 01.06 приход не учтён, а расход до периода вычтен → −40.
            InsertPart(0, new DateTime(2035, 6, 15), "TEST/150635/0000004", 4, "ELV-D",
                       qty: 100m, netto: 500m, customCost: 20000m,
                       procedure: 3, unitCode: "ШТ", tnvedCode: "8501109900",
                       name: "Преобразователь");

            // Dated 20.05.2035, so InsertPart writes Period 01.05.2035 and the expense lies before
            // PeriodBegin while the receipt lies inside the period.
            InsertPart(1, new DateTime(2035, 5, 20), "TEST/150635/0000004", 4, "ELV-D",
                       qty: 40m, netto: 200m, customCost: 8000m,
                       procedure: 0, unitCode: "", tnvedCode: "", name: "",
                       expenseNumDT: "33333/200535/0000005",
                       expenseProcedure: "ЭК-78");

            var rows = new DataProviderFS().GetElectrovozReportItems(PeriodBegin, PeriodEnd, TestStore);

            // Only in-period expenses create rows. The receipt still yields one row, with its
            // expense columns empty.
            Assert.AreEqual(1, rows.Count,
                "Расход вне периода не порождает строку — ожидается одна строка.");

            var row = rows[0];
            Assert.IsNull(row.ExpenseNumDT,            "ExpenseNumDT = null: расход вне периода");
            Assert.IsNull(row.ExpenseDate,              "ExpenseDate  = null: расход вне периода");
            Assert.IsNull(row.QtyOstatokAfterExpense,  "Нет строки расхода → null");
            Assert.AreEqual(-40m, row.QtyOstatokOnDate,
                "QtyOstatokOnDate на 01.06: приход не учтён, расход до периода вычтен → −40.");
        }

        // ------------------------------------------------------------------ helpers

        private void InsertPart(
            int      movementKind,
            DateTime createDate,
            string   numDT,
            int      goodyNum,
            string   identifier,
            decimal  qty,
            decimal  netto,
            decimal  customCost,
            int      procedure           = 0,
            string   unitCode            = "",
            string   tnvedCode           = "",
            string   name                = "",
            string   expenseNumDT        = "",
            string   expenseProcedure    = "")
        {
            // Writes one registry row for TestStoreCode. The tests pass movementKind 0 for
            // receipts and 1 for expenses. Each call opens and disposes its own connection, and
            // this code starts no explicit transaction.
            using (var conn = new SqlConnection(Session.Connection.ConnectionString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Each listed column is filled from a parameter. Columns the tests do not vary
                    // receive empty strings, zero or NULL below.
                    cmd.CommandText = @"
INSERT INTO [Registries].[FSParts] (
    [Id], [CreateDate], [Period],
    [RecorderId], [RecordId],
    [MovementKind], [RemainId], [TurnoverId], [TextSearch],
    [Dimensions_StoreCode], [Dimensions_NumDT],
    [Dimensions_GoodyNum],  [Dimensions_Identifier],
    [Resources_Quantity], [Resources_RateQuantity],
    [Resources_Netto],    [Resources_CustomCost],
    [Attributes_Procedure],
    [Attributes_UnitCode],  [Attributes_UnitName],
    [Attributes_TnvedCode], [Attributes_CommercialName],
    [Attributes_Name],      [Attributes_IsEquipment],
    [Attributes_ExpenseNumDT],   [Attributes_ExpenseTnvedCode],
    [Attributes_ExpenseName],    [Attributes_ExpenseProcedure],
    [Attributes_ExpenseVinCode],
    [Attributes_Netto],     [Attributes_CustomsCost],
    [Attributes_NumStatement],   [Attributes_NumInvoice],
    [Attributes_NumDogovor],     [Attributes_Contractor]
) VALUES (
    @Id, @CreateDate, @Period,
    @RecorderId, @RecordId,
    @MovementKind, @RemainId, @TurnoverId, @TextSearch,
    @StoreCode, @NumDT,
    @GoodyNum,  @Identifier,
    @Qty,    @RateQty,
    @Netto,  @CustomCost,
    @Procedure,
    @UnitCode, @UnitName,
    @TnvedCode, @CommercialName,
    @Name, @IsEquipment,
    @ExpenseNumDT,  @ExpenseTnvedCode,
    @ExpenseName,   @ExpenseProcedure,
    @ExpenseVinCode,
    @AttrNetto, @AttrCustomsCost,
    @NumStatement,  @NumInvoice,
    @NumDogovor,    @Contractor
)";
                    // Id, RecorderId, RecordId, RemainId and TurnoverId each get a fresh Guid, so
                    // repeated calls with the same NumDT and GoodyNum still insert distinct rows.
                    cmd.Parameters.AddWithValue("@Id",           Guid.NewGuid());
                    cmd.Parameters.AddWithValue("@CreateDate",   createDate);
                    // Period is the first day of createDate's month. For example, 20.05.2035
                    // becomes 01.05.2035 and 15.06.2035 becomes 01.06.2035.
                    cmd.Parameters.AddWithValue("@Period",       new DateTime(createDate.Year, createDate.Month, 1));
                    cmd.Parameters.AddWithValue("@RecorderId",   Guid.NewGuid());
                    cmd.Parameters.AddWithValue("@RecordId",     Guid.NewGuid());
                    cmd.Parameters.AddWithValue("@MovementKind", movementKind);
                    cmd.Parameters.AddWithValue("@RemainId",     Guid.NewGuid());
                    cmd.Parameters.AddWithValue("@TurnoverId",   Guid.NewGuid());
                    // TextSearch reuses the name. The ?? "" here and on the other optional text
                    // parameters turns a null argument into an empty string, so no parameter value
                    // is a C# null.
                    cmd.Parameters.AddWithValue("@TextSearch",   name ?? "");
                    cmd.Parameters.AddWithValue("@StoreCode",    TestStoreCode);
                    cmd.Parameters.AddWithValue("@NumDT",        numDT);
                    cmd.Parameters.AddWithValue("@GoodyNum",     goodyNum);
                    cmd.Parameters.AddWithValue("@Identifier",   identifier);
                    cmd.Parameters.AddWithValue("@Qty",          qty);
                    // The rate quantity is always set equal to the quantity.
                    cmd.Parameters.AddWithValue("@RateQty",      qty);
                    cmd.Parameters.AddWithValue("@Netto",        netto);
                    cmd.Parameters.AddWithValue("@CustomCost",   customCost);
                    cmd.Parameters.AddWithValue("@Procedure",    procedure);
                    cmd.Parameters.AddWithValue("@UnitCode",     unitCode ?? "");
                    cmd.Parameters.AddWithValue("@UnitName",     "");
                    cmd.Parameters.AddWithValue("@TnvedCode",    tnvedCode ?? "");
                    cmd.Parameters.AddWithValue("@CommercialName", "");
                    cmd.Parameters.AddWithValue("@Name",         name ?? "");
                    // IsEquipment is the only column sent as SQL NULL, through DBNull.Value.
                    cmd.Parameters.AddWithValue("@IsEquipment",  DBNull.Value);
                    cmd.Parameters.AddWithValue("@ExpenseNumDT",      expenseNumDT ?? "");
                    cmd.Parameters.AddWithValue("@ExpenseTnvedCode",  "");
                    cmd.Parameters.AddWithValue("@ExpenseName",       "");
                    cmd.Parameters.AddWithValue("@ExpenseProcedure",  expenseProcedure ?? "");
                    cmd.Parameters.AddWithValue("@ExpenseVinCode",    "");
                    // The attribute copies of netto and customs cost are always written as 0. The
                    // netto and customCost arguments go only to the Resources columns.
                    cmd.Parameters.AddWithValue("@AttrNetto",         0m);
                    cmd.Parameters.AddWithValue("@AttrCustomsCost",   0m);
                    cmd.Parameters.AddWithValue("@NumStatement",      "");
                    cmd.Parameters.AddWithValue("@NumInvoice",        "");
                    cmd.Parameters.AddWithValue("@NumDogovor",        "");
                    cmd.Parameters.AddWithValue("@Contractor",        "");
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Removes every FSParts row with the test store code, whichever test or run inserted it,
        /// and leaves rows of other stores alone. Nothing runs this before a test, so a run
        /// interrupted before Cleanup leaves rows that the next test's report would include.
        /// </summary>
        private void DeleteTestRows()
        {
            using (var conn = new SqlConnection(Session.Connection.ConnectionString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = @"
DELETE FROM [Registries].[FSParts]
WHERE  [Dimensions_StoreCode] = @StoreCode";
                    // The same constant as in InsertPart and TestStore, so the delete covers
                    // exactly the rows written for that store.
                    cmd.Parameters.AddWithValue("@StoreCode", TestStoreCode);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
