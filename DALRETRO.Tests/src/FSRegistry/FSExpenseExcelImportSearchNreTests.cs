/*
 * Reproduces null-reference failures in FSRegistryContext.Search on FSExpense documents. A
 * document comes either from an Excel file (ExcelLoader, then ExDataTable with columns mapped to
 * ParameterType, then ImportDocument.SendToFSExpense) or from a client document in the database
 * whose second row is moved onto the first row's DT. Each test builds an FSSearchInfo from one row
 * plus all rows sorted by OrderView, runs Search, and checks that no NullReferenceException or
 * InvalidOperationException escapes, and sometimes checks the remainders. The tests edit Product
 * rows in place, and the next Search sees those edits because it reads the same objects. The store
 * and the client document must exist in the database, or the test ends as inconclusive.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using DALRETRO;
using DALRETRO.AppServices;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.AppServices.Import;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.FSRegistry
{
    /// <summary>
    /// Расход, сформированный из Excel, в отличие от расхода,
    /// загруженного дампом базы, имел пустой FSNumDT в строке без номера ДТ.
    /// </summary>
    [DeploymentItem("TestData\\FS\\" + ExcelFileName)]
    [DeploymentItem("TestData\\FS\\" + ExcelNumDTLastFileName)]
    [TestClass]
    public class FSExpenseExcelImportSearchNreTests : BaseDbTest
    {
        /// <summary>
        /// In this file the DT number sits in the second column, before the report expense article
        /// and ArticleDT.
        /// </summary>
        private const string ExcelFileName = "FSExpense_MI_L32MB-TOP_empty_numdt.xlsx";
        /// <summary>
        /// In this file the DT number is the last column, so a row without a DT has no trailing
        /// cell at all.
        /// </summary>
        private const string ExcelNumDTLastFileName = "FSExpense_MI_L32MB-TOP_numdt_last_empty.xlsx";
        /// <summary>
        /// GetStoreId looks this code up in Catalogs.FreeStores to find the document's store.
        /// </summary>
        private const string StoreCode = "ПИТ";
        private const string Identifier = "MI_L32MB-TOP";
        private const string NumDT = "55303/210926/0000140";
        /// <summary>
        /// Only LoadClientDocumentWithSecondRowOnDT reads this ID, and it must parse as a Guid.
        /// </summary>
        private const string ClientDocumentId = "71F55251-DEBD-4800-A497-BC91BFF215D5";

        /// <summary>
        /// В Excel-экспорте нет NumDT и GoodyNum, поэтому строка без номера ДТ
        /// попадает в документ пустой строкой, а не null.
        /// </summary>
        [TestMethod]
        [TestCategory("Repro")]
        public void ExcelImport_EmptyNumDTInsideRow_GivesEmptyString()
        {
            // Rows sorts by OrderView, so indices 0 to 2 here and below refer to that order.
            List<Product> rows = Rows(CreateExpenseFromExcel());

            Assert.AreEqual(3, rows.Count);
            Assert.AreEqual(NumDT, rows[0].FSNumDT);
            // When the DT cell is empty and in the middle of a row, it arrives as an empty string,
            // not null. Compare the NumDT-last file below.
            Assert.AreEqual("", rows[1].FSNumDT);
            Assert.AreEqual("", rows[2].FSNumDT);
            Assert.IsTrue(rows.All(r => r.FSIdentifier == Identifier));
            CollectionAssert.AreEqual(
                new decimal?[] { 1m, 3224m, 3224m },
                rows.Select(r => r.QtyWriteOff).ToArray());
        }

        /// <summary>
        /// NRE появляется лениво при перечислении коллекции; из-за этого трейс
        /// обрывался на TryGetElement, а вызывающий код – на случайной строке.
        /// </summary>
        [TestMethod]
        [TestCategory("Repro")]
        public void Search_AfterExcelImport_DoesNotThrow()
        {
            FSExpense document = CreateExpenseFromExcel();
            List<Product> rows = Rows(document);

            // Covers the first row (which has a DT) searched by NumDT and by identifier, and the
            // DT-less second row searched by identifier.
            AssertSearchDoesNotThrow(document, rows[0], isSearchByIdentifier: false);
            AssertSearchDoesNotThrow(document, rows[0], isSearchByIdentifier: true);
            AssertSearchDoesNotThrow(document, rows[1], isSearchByIdentifier: true);

            // SingleOrDefault throws InvalidOperationException if more than one item matches, so
            // this also requires exactly one registry item for this DT and goods number 1.
            FSRegistryItem item = FSRegistryContext.Search(CreateSearchInfo(document, rows[0], false))
                .SingleOrDefault(a => a.NumDT == NumDT && a.GoodyNum == 1);
            Assert.IsNotNull(item, "ДТ 55303/210926/0000140 / 1 должна находиться");
        }

        /// <summary>
        /// Обратный порядок колонок: <c>Поставщик</c> после <c>ВТ ДТ № п/п</c>,
        /// поэтому у строк без ДТ последней ячейкой является номер ДТ.
        /// </summary>
        [TestMethod]
        [TestCategory("Repro")]
        public void ExcelImport_EmptyNumDTAtEndOfRow_GivesNull()
        {
            List<Product> rows = Rows(CreateExpenseFromExcelNumDTLast());

            Assert.AreEqual(3, rows.Count);
            Assert.AreEqual(NumDT, rows[0].FSNumDT);
            Assert.AreEqual(1, rows[0].FSGoodyNum);
            // Here the missing DT is the last cell of the row, and the import leaves FSNumDT null
            // instead of "".
            Assert.IsNull(rows[1].FSNumDT, "хвостовая отсутствующая ячейка → null");
            Assert.IsNull(rows[2].FSNumDT, "хвостовая отсутствующая ячейка → null");
            Assert.IsTrue(rows.All(r => r.FSIdentifier == Identifier));
            CollectionAssert.AreEqual(
                new decimal?[] { 1m, 3224m, 3224m },
                rows.Select(r => r.QtyWriteOff).ToArray());
        }

        /// <summary>
        /// Проверка по номеру ДТ искала строку реестра LINQ-методом BinarySearch&lt;T&gt;
        /// с ключом null, хотя QtyWriteOff не null, и этот метод бросал
        /// NullReferenceException в Comparer&lt;T&gt;.Default.CompareInternal.
        /// Стек ошибки: FSRegistryContext.SearchByNumDT → SearchByNumDTWithRestCheckDate → BinarySearch →
        /// OrderedEnumerable.TryGetElement → Comparer&lt;T&gt;.Default.CompareInternal
        /// </summary>
        [TestMethod]
        [TestCategory("Repro")]
        public void Search_AfterExcelImportNumDTLast_FromRowWithNumDT_ByNumDT_ShouldNotThrow()
        {
            FSExpense document = CreateExpenseFromExcelNumDTLast();
            Product row = Rows(document)[0];

            AssertSearchDoesNotThrow(document, row, isSearchByIdentifier: false);
            // Beyond the no-throw check, the search result must still contain the single item for
            // this DT and goods number 1.
            FindClientDTItem(
                FSRegistryContext.Search(CreateSearchInfo(document, row, false)));
        }

        [TestMethod]
        [TestCategory("Repro")]
        public void Search_AfterExcelImportNumDTLast_FromRowWithNumDT_ByIdentifier_ShouldNotThrow()
        {
            FSExpense document = CreateExpenseFromExcelNumDTLast();
            Product row = Rows(document)[0];

            AssertSearchDoesNotThrow(document, row, isSearchByIdentifier: true);
            FindClientDTItem(
                FSRegistryContext.Search(CreateSearchInfo(document, row, true)));
        }

        [TestMethod]
        [TestCategory("Repro")]
        public void Search_AfterExcelImportNumDTLast_FromEmptyDTRow_ByIdentifier_ShouldNotThrow()
        {
            FSExpense document = CreateExpenseFromExcelNumDTLast();
            // Row 2 has a null FSNumDT in this file, so only the identifier search applies to it.
            Product row = Rows(document)[2];

            AssertSearchDoesNotThrow(document, row, isSearchByIdentifier: true);
            FindClientDTItem(
                FSRegistryContext.Search(CreateSearchInfo(document, row, true)));
        }

        /// <summary>
        /// GetQtyMinusSQ проверил только NumDT соседа и сравнил SQID==row.GoodyNum,
        /// которых нет у соседа. Тот же null GoodyNum падал в ETRegistryCache.Eq.
        /// </summary>
        [TestMethod]
        [TestCategory("Repro")]
        public void Search_FromRowWithNumDT_ByNumDT_NeighbourNullNumDT_ShouldNotThrow()
        {
            FSExpense document = CreateExpenseFromExcel();
            List<Product> rows = Rows(document);
            // Forces null where the Excel import produced "", which gives a neighbour without a DT
            // next to the searched row.
            rows[2].FSNumDT = null;

            AssertSearchDoesNotThrow(document, rows[0], isSearchByIdentifier: false);
        }

        [TestMethod]
        [TestCategory("Repro")]
        public void Search_FromRowWithNumDT_ByIdentifier_NeighbourNullNumDT_ShouldNotThrow()
        {
            FSExpense document = CreateExpenseFromExcel();
            List<Product> rows = Rows(document);
            rows[2].FSNumDT = null;

            AssertSearchDoesNotThrow(document, rows[0], isSearchByIdentifier: true);
        }

        /// <summary>
        /// Строка без ДТ с прочими null-полями того клиентского документа:
        /// row.NumDT==null совпал с соседом без ДТ, и reg.Equals упал на r.GoodyNum.
        /// </summary>
        [TestMethod]
        [TestCategory("Repro")]
        public void Search_FromEmptyDTRow_NeighbourWithSameDTAndNullCustomsCostWriteOff_ShouldNotThrow()
        {
            // The third row has no DT. Its neighbours are the first row and the second row, which
            // LoadClientDocumentWithSecondRowOnDT moved onto the same DT with a null
            // CustomsCostWriteOff.
            FSExpense document = LoadClientDocumentWithSecondRowOnDT();

            AssertSearchDoesNotThrow(
                document,
                Rows(document)[2],
                isSearchByIdentifier: true);
        }

        /// <summary>
        /// GetQtyMinusSQ умножал не на все строки-соседи, а только на первую
        /// (<c>Products.Find(...)</c>), и брал количество по <c>p.QtyWriteOff ?? 1m</c>,
        /// хотя поля заполнены. Поэтому остаток партии на ДТ считался неверно.
        /// </summary>
        [TestMethod]
        [TestCategory("Repro")]
        public void Search_FromRowWithSameDT_SubtractsNeighbourWriteOff()
        {
            FSExpense document = LoadClientDocumentWithSecondRowOnDT();
            List<Product> rows = Rows(document);
            // Gives back a cost write-off, which the loader nulled, so only the quantity
            // subtraction is under test.
            rows[1].CustomsCostWriteOff = 0m;

            // This is a precondition on the database data: the expected −3163 holds only if the
            // second row writes off 3224.
            Assert.AreEqual(
                3224m,
                rows[1].QtyWriteOff,
                "ожидаемый остаток −3163 рассчитан на списание 3224 во второй строке");

            FSRegistryItem item = FSRegistryContext.Search(CreateSearchInfo(document, rows[0], false))
                .SingleOrDefault(a => a.NumDT == NumDT && a.GoodyNum == 1);

            Assert.IsNotNull(item, "ДТ 55303/210926/0000140 / 1 должна находиться");
            // The expected values fit one registry quantity of 61 less the neighbours' write-offs:
            // 61 − 3224 = −3163 when searching from the first row, and 61 − 1 − 10 = 50 in the
            // next test, which searches from the third row.
            Assert.AreEqual(-3163m, item.QtyRemainder,
                "остаток должен учитывать списание соседней строки с той же ДТ");
        }

        /// <summary>
        /// У соседней строки документа 71F55251… заполнены оба списания, но нет
        /// <c>CustomsCost</c> – стоимость её списания всё равно должна вычитаться.
        /// </summary>
        [TestMethod]
        [TestCategory("Repro")]
        public void Search_NeighbourWithoutCustomsCostButWithCustomsCostWriteOff_SubtractsIt()
        {
            FSExpense document = LoadClientDocumentWithSecondRowOnDT();
            IList<Product> rows = Rows(document);
            rows[1].QtyWriteOff = 10m;
            rows[1].CustomsCost = null;
            rows[1].CustomsCostWriteOff = 0m;
            // First run: the baseline cost remainder with the neighbour's cost write-off at 0. The
            // second run changes only that write-off to 1000, so the remainder must drop by
            // exactly 1000.
            decimal baseRemainder = FindClientDTItem(
                FSRegistryContext.Search(CreateSearchInfo(document, rows[2], isSearchByIdentifier: true))).CustomsCostRemainder;
            rows[1].CustomsCostWriteOff = 1000m;

            FSRegistryItem item = FindClientDTItem(
                FSRegistryContext.Search(CreateSearchInfo(document, rows[2], isSearchByIdentifier: true)));
            Assert.AreEqual(1m, rows[0].QtyWriteOff, "первая строка на той же ДТ списывает 1");
            // Row 0 writes off 1 and row 1 was set to 10. Both are neighbours of the searched
            // third row on the same DT.
            Assert.AreEqual(50m, item.QtyRemainder, "количество обеих соседних строк на этой ДТ учитывается");
            Assert.AreEqual(
                baseRemainder - 1000m,
                item.CustomsCostRemainder,
                "стоимость списания соседней строки должна вычитаться и при пустой CustomsCost");
        }

        /// <summary>
        /// Returns the one result item for this DT and goods number 1. It fails the test if none
        /// matches and throws if several do.
        /// </summary>
        private static FSRegistryItem FindClientDTItem(IList<FSRegistryItem> result)
        {
            FSRegistryItem item = result
                .SingleOrDefault(a => a.NumDT == NumDT && a.GoodyNum == 1);

            Assert.IsNotNull(item, "ДТ 55303/210926/0000140 / 1 должна находиться");
            return item;
        }

        /// <summary>
        /// Документ клиентской базы: три строки MI_L32MB-TOP, первая
        /// на ДТ 55303/210926/0000140, у третьей ДТ нет. Вторая строка
        /// переводится на ту же ДТ без стоимости списания.
        /// </summary>
        private static FSExpense LoadClientDocumentWithSecondRowOnDT()
        {
            Guid id = Guid.Parse(ClientDocumentId);
            // The document found here is handed to LoadDocument, and the rows are read only from
            // the returned document.
            FSExpense document = Context.AllFSExpense(a => a.ID == id).SingleOrDefault();
            if (document == null)
            {
                // Assert.Inconclusive throws, so the code below runs only when the document
                // exists.
                Assert.Inconclusive(
                    "В базе нет расхода " + ClientDocumentId +
                    " — тест рассчитан на копию DALRETRO_fs_nre_on_identifier_search.");
            }

            document = Context.SessionManager.UnitOfWork()
                .FSExpenseRepository()
                .LoadDocument(document);
            List<Product> rows = Rows(document);

            Assert.AreEqual(3, rows.Count, "в документе ожидаются три строки");
            Assert.IsTrue(rows.All(r => r.FSIdentifier == Identifier), "все строки — " + Identifier);
            Assert.AreEqual(NumDT, rows[0].FSNumDT, "первая строка — на ДТ " + NumDT);
            Assert.IsTrue(string.IsNullOrEmpty(rows[2].FSNumDT), "третья строка — без ДТ");
            // Without a CustomsCost on the second row, the neighbour cost scenario cannot be set
            // up, so the test stops as inconclusive.
            if (!rows[1].CustomsCost.HasValue)
            {
                Assert.Inconclusive(
                    "у второй строки не заполнена таможенная стоимость — сценарий не воспроизводится");
            }

            // Вторая строка — на той же ДТ, что и первая, но без стоимости списания.
            rows[1].FSNumDT = NumDT;
            // Together with the line above, this gives the second row the same DT and goods number
            // as the first. The search key in FindClientDTItem then matches both rows.
            rows[1].FSGoodyNum = 1;
            // Null, not zero, is the case being reproduced. Tests that need a value set it again
            // afterwards.
            rows[1].CustomsCostWriteOff = null;
            return document;
        }

        private static List<Product> Rows(FSExpense document)
        {
            // Each call builds a new list that holds the same Product objects, so edits made
            // through one list show in the document and in later calls.
            return document.Items.OrderBy(a => a.OrderView).ToList();
        }

        private FSExpense CreateExpenseFromExcel()
        {
            // The mapping follows the file's column order from left to right, and the loop below
            // assigns it by index.
            return CreateExpenseFromExcel(
                ExcelFileName,
                ParameterType.УведомлениеГодностиНомерСтроки,
                ParameterType.УведомлениеНомерДТ,
                ParameterType.УведомлениеСтатьяРасходаОтчета,
                ParameterType.ArticleDT);
        }

        private FSExpense CreateExpenseFromExcelNumDTLast()
        {
            return CreateExpenseFromExcel(
                ExcelNumDTLastFileName,
                ParameterType.УведомлениеГодностиНомерСтроки,
                ParameterType.ArticleDT,
                ParameterType.УведомлениеСтатьяРасходаОтчета,
                ParameterType.УведомлениеНомерДТ);
        }

        private FSExpense CreateExpenseFromExcel(string fileName, params ParameterType[] columns)
        {
            // The event date set below is used twice: the loader receives it, and CreateSearchInfo
            // takes its date part as the search date.
            FSExpense document = Context.CreateFSExpense("TEST-NRE-EXCEL");
            document.DocHeader.EventDate = new DateTime(2026, 9, 28, 15, 2, 46);
            document.FreeStore = Context.SessionManager.Catalogs.FreeStores.GetFreeStoreByID(GetStoreId());

            // Импорт из Excel: ExcelLoader → ExDataTable → ImportDocument.SendToFSExpense.
            ExcelLoader loader = new ExcelLoader(GetExcelPath(fileName), document.DocHeader.EventDate);
            ExDataTable table = loader.LoadFromFile(loader.GetDefaultSheetName());
            loader.Close();

            using (table)
            {
                table.StartRowImport = 2;
                // A column count that differs from the mapping would put parameters on the wrong
                // columns, so the test fails early here.
                Assert.AreEqual(columns.Length, table.Columns.Count, "колонки файла " + fileName);
                for (int i = 0; i < columns.Length; i++)
                {
                    ((ExDataColumn)table.Columns[i]).ParameterInfo = ParameterInfo.Create(columns[i]);
                }
                // Validate runs after every column has its ParameterInfo, and before the import
                // reads the table.
                table.Validate();

                using (ImportDocument import = new ImportDocument(table))
                {
                    import.SendToFSExpense(document, true);
                }
            }

            return document;
        }

        private static FSSearchInfo CreateSearchInfo(FSExpense document, Product product, bool isSearchByIdentifier)
        {
            // Search always gets all document rows, in OrderView order, along with the chosen row.
            // A null QtyWriteOff is passed as 0.
            return new FSSearchInfo
            {
                Products = Rows(document),
                Product = product,
                Date = document.DocHeader.EventDate.Date,
                StoreCode = document.FreeStore.Code,
                NumDT = product.FSNumDT,
                GoodyNum = product.FSGoodyNum,
                Identifier = product.FSIdentifier,
                QtyWriteOff = product.QtyWriteOff ?? 0m,
                IsSearchByIdentifier = isSearchByIdentifier
            };
        }

        private static void AssertSearchDoesNotThrow(FSExpense document, Product product, bool isSearchByIdentifier)
        {
            try
            {
                FSRegistryContext.Search(CreateSearchInfo(document, product, isSearchByIdentifier));
            }
            catch (Exception ex) when (ex is NullReferenceException || ex is InvalidOperationException)
            {
                Assert.Fail(
                    "{0} в поиске: строка NumDT=[{1}], byIdentifier={2}.\n{3}",
                    ex.GetType().Name,
                    product.FSNumDT ?? "null",
                    isSearchByIdentifier,
                    ex);
            }
        }

        private static Guid GetStoreId()
        {
            using (SqlConnection connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
            using (SqlCommand command = new SqlCommand("SELECT ID FROM Catalogs.FreeStores WHERE Code = @code", connection))
            {
                command.Parameters.AddWithValue("@code", StoreCode);
                connection.Open();
                // ExecuteScalar returns null when no store has this code. That case is turned into
                // an inconclusive result before the Guid cast.
                object id = command.ExecuteScalar();
                if (id == null)
                {
                    Assert.Inconclusive(
                        "В базе нет склада " + StoreCode +
                        " — тест рассчитан на копию DALRETRO_fs_nre_on_identifier_search.");
                }

                return (Guid)id;
            }
        }

        private static string GetExcelPath(string fileName)
        {
            // The DeploymentItem attributes copy the workbooks into the run directory, which is
            // tried first. Otherwise the path falls back to TestData\FS under the application base
            // directory.
            string local = Path.Combine(Directory.GetCurrentDirectory(), fileName);
            if (File.Exists(local))
            {
                return local;
            }

            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", "FS", fileName);
        }
    }
}
