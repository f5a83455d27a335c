/*
 * Integration tests for loading IM-70 receipt declarations through LoadXD3FileV2 into a CSReceipt,
 * where each declared goods item becomes a parent product and each of its 31.1 rows becomes a
 * child product. Each test takes a source XD3 file, and Xd3TestDeclarationBuilder.Rebuild writes a
 * copy edited in XML by a lambda that trims Goodys, duplicates a group row or changes a quantity
 * or unit. Load checks the target database with AssertPostMigrationDatabase and then imports the
 * copy in its own unit of work. Parents and Children split the resulting Items by product type and
 * ParentKeyId. Later tests run the quantity validation, the FLK posting checks, the allocation and
 * a save/load round trip on those documents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DALRETRO;
using DALRETRO.AppServices;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.AppServices.FLK;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.XD3
{
    /// <summary>
    /// LoadXD3FileV2 для ИМ-70 (приход CSReceipt): каждый товар ДТ становится
    /// родителем, строки 31.1 — его дочерними строками, заполненными из них.
    /// Исходные файлы ИМ70 не входят в проект: Goodys обрезается до первых товаров,
    /// строка 31.1 при необходимости дублируется. Расхождение суммы количества и
    /// разные единицы предупреждаются при загрузке и не блокируют проведение.
    /// </summary>
    [TestClass]
    public class CSReceiptXd3ImportTests : BaseDbTest
    {
        /// <summary>
        /// Source file names are resolved against the fixtures directory by SourcePath, except the
        /// UI transfer file, which goes through UiSourcePath.
        /// </summary>
        private const string ImportFileName = "FenveDex ИМ70 импорт.xd3";
        private const string TransferFileName = "FenveDex ИМ70 склад-склад.xd3";
        private const string TransferUiFileName = "9631-02-first-goody-transfer.xd3";

        /// <summary>
        /// LoadMultiRow keeps two goods and gives the first a second 31.1 row, so 2 parents + (2 +
        /// 1) children = 5 items.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_CreatesParentPerGoodyAndChildPerGroupRow()
        {
            var document = LoadMultiRow();
            var parents = Parents(document);

            Assert.AreEqual(2, parents.Count, "По одному товару ДТ на каждый товар файла");
            Assert.AreEqual(5, document.Items.Count, "Два родителя + три строки 31.1 (2 + 1)");

            // Parents sorts by FSGoodyNum, so parents[0] is goods item 1, the one with the
            // duplicated row.
            var children = Children(document, parents[0]);
            Assert.AreEqual(2, children.Count, "У первого товара две строки 31.1");
            Assert.AreEqual(1, Children(document, parents[1]).Count, "У второго товара одна строка");

            foreach (var child in children)
            {
                Assert.AreEqual(ProductType.SimpleProduct, child.ProductType);
                Assert.AreEqual(parents[0].FSGoodyNum, child.FSGoodyNum,
                    "Строка 31.1 несёт № товара ДТ своего родителя");
            }
        }

        /// <summary>
        /// LoadImport only trims Goodys to two items and duplicates nothing, so each goods item
        /// keeps its single 31.1 row: 2 parents + 2 children = 4.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_SingleRowGoody_GetsParentAndOneChild()
        {
            var document = LoadImport();

            Assert.AreEqual(4, document.Items.Count, "Два товара, у каждого одна строка 31.1");
            foreach (var parent in Parents(document))
            {
                Assert.AreEqual(1, Children(document, parent).Count);
            }
        }

        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_FillsChildRequisitesFromGroupRow()
        {
            var document = LoadImport();
            // Single() also asserts that goods item 1 produced exactly one child.
            var child = Children(document, Parents(document)[0]).Single();

            Assert.AreEqual("ШРУС НАРУЖНЫЙ", child.Name, "Наименование из 31.1");
            Assert.AreEqual("0110-ASV50LA48", child.ArticleDT, "Артикул (маркировка) — ключ партии");
            // The importer chooses between two sources for FSIdentifier: the declared identifier
            // when present, and otherwise the article (marking). The next test covers the first
            // case.
            Assert.AreEqual("0110-ASV50LA48", child.FSIdentifier,
                "Идентификатор в декларации пуст, для обычного товара подставляется артикул");
            Assert.AreEqual(5m, child.QtyTransp, "Количество из 31.1");
            Assert.IsNotNull(child.Unit, "Единица измерения из 31.1");
            Assert.AreEqual("796", child.Unit.Code);
            Assert.AreEqual("8483608000", child.TnvedCode, "Код ТН ВЭД — от товара ДТ");
            Assert.AreEqual("FEBEST TRADING COMPANY (CHUZHOU) LTD.", child.Manufacturer, "Производитель");
            Assert.AreEqual("FEBEST", child.Brand, "Марка");
            Assert.AreEqual(67.85m, child.InvoiceCost, "Фактурная стоимость строки из 31.1");
        }

        /// <summary>
        /// The duplicated row is created with "SPEC-1" as its specification identifier. The
        /// original row has none, so only children[1] tests the preference.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_PrefersSpecificationIdentifierOverMarking()
        {
            var document = LoadMultiRow();
            var children = Children(document, Parents(document)[0]);

            // Children keeps the order of document.Items, so index 1 is expected to be the
            // duplicated row, which was appended after the original.
            Assert.AreEqual("SPEC-1", children[1].FSIdentifier, "Идентификатор из спецификации");
            Assert.AreEqual("0110-ASV50LA48", children[1].ArticleDT, "Артикул не подменяется");
        }

        /// <summary>
        /// Only the g41 unit of goods item 1 is changed to 166, so the parent and child units must
        /// differ if each is read from its own column.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_ParentTakesQuantityAndUnitFromG41()
        {
            var document = Load(Xd3TestDeclarationBuilder.Rebuild(
                SourcePath(ImportFileName),
                "cs-receipt-v2-g41-unit.xd3",
                root =>
                {
                    TrimGoodys(root, 2);
                    Xd3TestDeclarationBuilder.DuplicateFirstGoodsGroup(root, "SPEC-1", 5m, 3m, 40m);
                    SetLastRowQuantity(root, "3");
                    SetFirstGoodyG41Unit(root, "166", "КГ");
                }));

            var parent = Parents(document)[0];
            Assert.AreEqual(5m, parent.QtyTransp, "Количество из гр. 41");
            // Children hold 5 (original row) + 3 (duplicate set by SetLastRowQuantity) = 8, while
            // the parent keeps 5 from column 41. The import must not overwrite either side to
            // force them to agree.
            Assert.AreEqual(8m, Children(document, parent).Sum(p => p.QtyTransp),
                "Сумма строк 31.1 с ним не совпадает — это допустимый по ТЗ случай");
            Assert.IsNotNull(parent.Unit, "Единица гр. 41 должна быть загружена");
            Assert.AreEqual("166", parent.Unit.Code,
                "Количество родителя должно сопровождаться единицей из той же гр. 41");
            Assert.IsTrue(Children(document, parent).All(p => p.Unit != null && p.Unit.Code == "796"),
                "Дочерние строки должны сохранить собственную единицу гр. 31.1");
        }

        /// <summary>
        /// Netto and Brutto stay only on the parent after import. AllocateAsButtonDoes is what
        /// later fills them on children, as the allocation tests show.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_ChildrenGetNoWeights_UntilManualAllocation()
        {
            var document = LoadImport();
            var parent = Parents(document)[0];
            var child = Children(document, parent).Single();

            Assert.AreEqual(11.7m, parent.Netto, "Вес нетто гр. 38 — на товаре ДТ");
            Assert.AreEqual(19.7m, parent.Brutto, "Вес брутто гр. 35 — на товаре ДТ");
            Assert.IsNull(child.Netto, "На строке 31.1 нетто появится только после распределения");
            Assert.IsNull(child.Brutto, "На строке 31.1 брутто появится только после распределения");
        }

        /// <summary>
        /// SetRegime rewrites the procedure to IM 40, and the importer must refuse the file with
        /// the message checked below.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_RejectsNonIm70()
        {
            var error = LoadExpectingError(Xd3TestDeclarationBuilder.Rebuild(
                SourcePath(ImportFileName),
                "cs-receipt-v2-im40.xd3",
                root => Xd3TestDeclarationBuilder.SetRegime(root, "ИМ", "40")));

            StringAssert.Contains(error.Message, "Можно загружать только ИМ-70");
        }

        /// <summary>
        /// One goods item is kept and all of its 31.1 rows are removed, leaving a parent with no
        /// possible children.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_RejectsGoodyWithoutGroupRows()
        {
            var error = LoadExpectingError(Xd3TestDeclarationBuilder.Rebuild(
                SourcePath(ImportFileName),
                "cs-receipt-v2-empty311.xd3",
                root =>
                {
                    TrimGoodys(root, 1);
                    // ToList snapshots the rows first, so removing them does not change the
                    // sequence being enumerated.
                    foreach (var row in FirstGoodyRows(root).ToList())
                    {
                        row.Remove();
                    }
                }));

            StringAssert.Contains(error.Message, "в графе 31.1 нет записей");
        }

        /// <summary>
        /// The transfer fixture is a warehouse-to-warehouse declaration whose previous-document
        /// data (column 40 number, document 10042 storage date) must appear on every parent.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        [TestCategory("PostMigration")]
        public void LoadXD3FileV2_FirstAndFollowingTransferGoods_PreservePrevDtRequisites()
        {
            var document = LoadTransfer();
            var parents = Parents(document);

            Assert.AreEqual(2, parents.Count, "Контроль использует первые два товара ДТ");
            // The previous procedure is document-level and is taken from column 37 of goods item
            // 1.
            Assert.AreEqual("70", document.PrevProcedureCode,
                "Предшествующая процедура должна читаться из гр. 37 первого товара");
            foreach (var parent in parents)
            {
                Assert.AreEqual("55302/011122/0149548", parent.G40NumDT,
                    "№ предыдущей ДТ из гр. 40, товар " + parent.FSGoodyNum);
                Assert.AreEqual(new DateTime(2025, 11, 1), parent.CSLimitDate,
                    "Срок хранения из документа 10042, товар " + parent.FSGoodyNum);
            }
        }

        /// <summary>
        /// The UI transfer file is trimmed to one goods item, and a second 31.1 row is added so
        /// that copying to several children is actually exercised.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        [TestCategory("PostMigration")]
        public void LoadXD3FileV2_FirstGoodyUiFixture_CopiesPrevDtAndPackingToAllChildRows()
        {
            var document = LoadUiTransferWithTwoRows();
            var parent = Parents(document).Single();
            var children = Children(document, parent);

            Assert.AreEqual("70", document.PrevProcedureCode);
            Assert.AreEqual("55302/011122/0149548", parent.G40NumDT,
                "Первый товар должен получить предыдущую ДТ из гр. 40");
            Assert.AreEqual(new DateTime(2025, 11, 1), parent.CSLimitDate,
                "Первый товар должен получить срок из документа 10042");
            // HasValue is checked first; otherwise the equality check on children below would pass
            // trivially with nulls on both sides.
            Assert.IsTrue(parent.PackingViewId.HasValue,
                "В UI-фикстуре у первого товара заполнен вид упаковки CT");
            Assert.AreEqual(2, children.Count, "Контроль использует две строки 31.1 одного товара");
            Assert.IsTrue(children.All(c => c.G40NumDT == parent.G40NumDT), "Предыдущая ДТ должна копироваться во все child");
            Assert.IsTrue(children.All(c => c.CSLimitDate == parent.CSLimitDate), "Срок хранения должен копироваться во все child");
            Assert.IsTrue(children.All(c => c.PackingViewId == parent.PackingViewId), "Вид упаковки должен копироваться во все child");
        }

        /// <summary>
        /// The transfer fixture is not modified beyond trimming, so each parent has exactly one
        /// child, and the previous-DT number and storage date must be copied from it.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        [TestCategory("PostMigration")]
        public void LoadXD3FileV2_CopiesPrevDtToChildRows()
        {
            var document = LoadTransfer();

            foreach (var parent in Parents(document))
            {
                var children = Children(document, parent);

                Assert.AreEqual(1, children.Count,
                    "В исходной контрольной ДТ у товара одна строка 31.1");
                Assert.AreEqual(parent.G40NumDT, children[0].G40NumDT,
                    "Предыдущая ДТ должна дойти до child товара " + parent.FSGoodyNum);
                Assert.AreEqual(parent.CSLimitDate, children[0].CSLimitDate,
                    "Срок хранения должен дойти до child товара " + parent.FSGoodyNum);
            }
        }

        /// <summary>
        /// Contract (document 03011) and invoice (document 04021) requisites come from the
        /// declaration's document list and must be present on every child of every parent, not only
        /// on the first.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_LoadsContractAndInvoiceRequisitesOnChildren_AsFsDoes()
        {
            var document = LoadImport();
            var children = Parents(document).SelectMany(parent => Children(document, parent)).ToList();

            Assert.IsTrue(children.All(p => p.G44ContractName == "EXP-02/04-18-1"),
                "Номер договора 03011 должен быть на каждой дочерней строке");
            Assert.IsTrue(children.All(p => p.G44ContractDate.HasValue),
                "Дата договора 03011 должна быть на каждой дочерней строке");
            Assert.IsTrue(children.All(p => p.G44InvoiceName == "CIAK-246"),
                "Номер инвойса 04021 должен быть на каждой дочерней строке");
            Assert.IsTrue(children.All(p => p.G44InvoiceDate.HasValue),
                "Дата инвойса 04021 должна быть на каждой дочерней строке");
        }

        /// <summary>
        /// PackCount is a parent value copied unchanged to each child rather than split between
        /// them.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_CopiesPackCountToEveryChild_AsFsDoes()
        {
            var document = LoadMultiRow();
            var parent = Parents(document)[0];
            var children = Children(document, parent);

            Assert.AreEqual(1, parent.PackCount, "Количество мест из упаковки — на товаре ДТ");
            Assert.AreEqual(2, children.Count, "Проверка должна охватывать несколько строк 31.1");
            Assert.IsTrue(children.All(child => child.PackCount == parent.PackCount),
                "Количество мест должно переноситься в каждую дочернюю строку, как в FS");
        }

        /// <summary>
        /// In the plain import fixture each parent quantity equals its single child's quantity and
        /// the units match, so both out messages must be empty strings, not null.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void ValidateCSReceiptQtyTransp_PassesWhenSumsMatch()
        {
            var document = LoadImport();

            CSRegistryContext.ValidateCSReceiptQtyTransp(document, out var qtyMessage, out var unitMessage);

            Assert.AreEqual("", qtyMessage, "Суммы сходятся — сообщений нет");
            Assert.AreEqual("", unitMessage, "Единицы одинаковые — сообщений нет");
        }

        /// <summary>
        /// The multi-row fixture has goods item 1 with children summing to 8, so the quantity
        /// message must name that goods number.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void ValidateCSReceiptQtyTransp_ReportsQtySumMismatch()
        {
            var document = LoadMultiRow();

            CSRegistryContext.ValidateCSReceiptQtyTransp(document, out var qtyMessage, out _);

            StringAssert.Contains(qtyMessage, "не сходится сумма количества");
            StringAssert.Contains(qtyMessage, "1", "В сообщении — № товара ДТ с расхождением");
        }

        /// <summary>
        /// This is the load-time form of the same check: it returns the warning text instead of
        /// raising, which lets the import finish.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void GetCSReceiptQtyTranspLoadWarning_ReportsMismatchWithoutThrowing()
        {
            var document = LoadMultiRow();

            var message = CSRegistryContext.GetCSReceiptQtyTranspLoadWarning(document);

            StringAssert.Contains(message, "не сходится сумма количества");
            StringAssert.Contains(message, "1", "В предупреждении — № товара ДТ");
        }

        /// <summary>
        /// Only the duplicated row's unit is changed to 166. The original row and the parent keep
        /// theirs, so the unit message must report the mismatch.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void ValidateCSReceiptQtyTransp_ReportsUnitMismatch()
        {
            var document = Load(Xd3TestDeclarationBuilder.Rebuild(
                SourcePath(ImportFileName),
                "cs-receipt-v2-unit.xd3",
                root =>
                {
                    TrimGoodys(root, 2);
                    Xd3TestDeclarationBuilder.DuplicateFirstGoodsGroup(root, "SPEC-1", 5m, 3m, 40m);
                    SetLastRowUnit(root, "166", "КГ");
                }));

            CSRegistryContext.ValidateCSReceiptQtyTransp(document, out _, out var unitMessage);

            StringAssert.Contains(unitMessage, "единица измерения");
        }

        /// <summary>
        /// The fixture has both a quantity-sum mismatch and a unit mismatch, and it is allocated
        /// first so that weights are present as they would be before posting.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void ExecuteCSReceipt_DoesNotBlockParentChildSumOrUnitMismatch()
        {
            var document = Load(Xd3TestDeclarationBuilder.Rebuild(
                SourcePath(ImportFileName),
                "cs-receipt-v2-flk-sum-unit.xd3",
                root =>
                {
                    TrimGoodys(root, 2);
                    Xd3TestDeclarationBuilder.DuplicateFirstGoodsGroup(root, "SPEC-1", 5m, 3m, 40m);
                    SetLastRowQuantity(root, "3");
                    SetLastRowUnit(root, "166", "КГ");
                }));

            AllocateAsButtonDoes(document);

            var parent = Parents(document)[0];
            var children = Children(document, parent);
            // These two preconditions confirm that the fixture really contains both mismatches;
            // without them the final assertion could pass on a document that had nothing to
            // report.
            Assert.AreNotEqual(parent.QtyTransp, children.Sum(p => p.QtyTransp),
                "Фикстура должна содержать расхождение суммы количества");
            Assert.IsTrue(children.Any(p => p.Unit != parent.Unit),
                "Фикстура должна содержать разные единицы parent/child");

            // ExecuteCSReceipt runs the posting checks; the result list may still hold other
            // messages, and only ones about quantity sums or units are forbidden.
            var results = new FLKContext().ExecuteCSReceipt(document, 0, SessionManager.Connection);

            // Message is coalesced to an empty string because a result may carry no text.
            Assert.IsFalse(results.Any(r =>
                (r.Message ?? string.Empty).Contains("сумма количества") ||
                (r.Message ?? string.Empty).Contains("единиц измерения")),
                "По ТЗ расхождение предупреждается при загрузке, но не блокирует проведение");
        }

        /// <summary>
        /// Each parent value is split in proportion to row quantity: rows of 5 and 3 give shares
        /// 5/8 and 3/8. Netto and Brutto use 6 decimals, so 11.7 × 5/8 = 7.3125 exactly. Invoice
        /// cost uses 2 decimals: 67.85 × 5/8 = 42.40625 → 42.41 and 67.85 × 3/8 = 25.44375 → 25.44,
        /// which still sum to 67.85.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void Allocate_DistributesParentValuesProportionallyToRowQuantity()
        {
            var document = LoadMultiRow();

            AllocateAsButtonDoes(document);

            var children = Children(document, Parents(document)[0]);
            Assert.AreEqual(7.3125m, children[0].Netto, "Нетто первой строки: 11.7 × 5/8");
            Assert.AreEqual(4.3875m, children[1].Netto, "Нетто второй строки: 11.7 × 3/8");
            Assert.AreEqual(12.3125m, children[0].Brutto, "Брутто первой строки: 19.7 × 5/8");
            Assert.AreEqual(7.3875m, children[1].Brutto, "Брутто второй строки: 19.7 × 3/8");
            Assert.AreEqual(42.41m, children[0].InvoiceCost, "Стоимость первой строки: 67.85 × 5/8");
            Assert.AreEqual(25.44m, children[1].InvoiceCost, "Стоимость второй строки: 67.85 × 3/8");
            // Allocation writes only to children; the parent Netto must stay at its declared 11.7.
            Assert.AreEqual(11.7m, Parents(document)[0].Netto, "Нетто товара ДТ не меняется");
        }

        /// <summary>
        /// With a single child the share is 5/5, so the child receives the parent's Netto, Brutto
        /// and invoice cost unchanged.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void Allocate_SingleRow_GivesChildFullParentValues()
        {
            var document = LoadImport();

            AllocateAsButtonDoes(document);

            var child = Children(document, Parents(document)[0]).Single();
            Assert.AreEqual(11.7m, child.Netto, "Нетто товара ДТ — целиком");
            Assert.AreEqual(19.7m, child.Brutto, "Брутто товара ДТ — целиком");
            Assert.AreEqual(67.85m, child.InvoiceCost, "Фактурная стоимость — целиком");
        }

        /// <summary>
        /// The document is written to a uniquely named temp file and read back through the
        /// repository to check that product types and parent links survive serialization.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void SaveFile_LoadFile_KeepsParentChildStructure()
        {
            var document = LoadMultiRow();
            var path = Path.Combine(Path.GetTempPath(),
                "cs-receipt-v2-roundtrip-" + Guid.NewGuid().ToString("N") + ".xml");

            CSReceipt loaded;
            // The finally block deletes the temp file even when SaveFile or LoadFile throws. The
            // assertions run only after cleanup, on the loaded copy.
            try
            {
                using (var context = SessionManager.UnitOfWork())
                {
                    context.CSReceiptRepository().SaveFile(document, path);
                    loaded = context.CSReceiptRepository().LoadFile(path);
                }
            }
            finally
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            Assert.AreEqual(5, loaded.Items.Count, "Состав строк сохранился");

            var parents = Parents(loaded);
            Assert.AreEqual(2, parents.Count, "Типы товаров сохранились");
            Assert.AreEqual(2, Children(loaded, parents[0]).Count, "Связь строк с товаром сохранилась");
            Assert.AreEqual(1, Children(loaded, parents[1]).Count);
        }

        /// <summary>
        /// Parent values come from the declared goods item and child values from its one 31.1 row,
        /// checked together on goods item 1.
        /// </summary>
        [TestMethod]
        [TestCategory("Xd3Import")]
        public void LoadXD3FileV2_SingleRow_PreservesDeclaredBusinessValues()
        {
            var document = LoadImport();
            var parents = Parents(document);

            Assert.AreEqual(2, parents.Count, "В контрольной ДТ два товара");
            Assert.IsTrue(parents.All(p => Children(document, p).Count == 1),
                "Однострочный товар должен получить ровно один child");

            var parent = parents.Single(p => p.FSGoodyNum == 1);
            var child = Children(document, parent).Single();

            Assert.AreEqual(11.7m, parent.Netto, "Нетто товара ДТ");
            Assert.AreEqual(19.7m, parent.Brutto, "Брутто товара ДТ");
            Assert.AreEqual(67.85m, parent.InvoiceCost, "Фактурная стоимость товара ДТ");
            Assert.AreEqual("8483608000", parent.TnvedCode, "Код ТН ВЭД товара ДТ");
            Assert.AreEqual(1, parent.PackCount, "Количество мест товара ДТ");
            // For a receipt that is not a 70/70 transfer, the storage limit is three years from
            // the header event date minus one day, so an event on the 10th of a month gives the
            // 9th of that month three years later.
            Assert.AreEqual(document.DocHeader.EventDate.Date.AddYears(3).AddDays(-1), parent.CSLimitDate,
                "Срок хранения для прихода не из перемещения 70/70");

            Assert.AreEqual("0110-ASV50LA48", child.ArticleDT, "Артикул строки 31.1");
            Assert.AreEqual("ШРУС НАРУЖНЫЙ", child.Name, "Наименование строки 31.1");
            Assert.AreEqual("FEBEST", child.Brand, "Марка строки 31.1");
            Assert.AreEqual("FEBEST TRADING COMPANY (CHUZHOU) LTD.", child.Manufacturer, "Производитель строки 31.1");
            Assert.AreEqual(5m, child.QtyTransp, "Количество строки 31.1");
            Assert.IsNotNull(child.Unit, "Единица измерения строки 31.1");
            Assert.AreEqual("796", child.Unit.Code);
        }

        /// <summary>
        /// Builds the baseline import fixture: the import declaration cut down to its first two
        /// goods items, each keeping its single 31.1 row.
        /// </summary>
        private static string BuildImportFile()
        {
            return Xd3TestDeclarationBuilder.Rebuild(
                SourcePath(ImportFileName),
                "cs-receipt-v2-import.xd3",
                root => TrimGoodys(root, 2));
        }

        /// <summary>Нажатия кнопки «Распределить» по всем товарам приходного документа.</summary>
        private static void AllocateAsButtonDoes(CSReceipt document)
        {
            // All three calls use QtyTransp as the weight. Netto and Brutto are rounded to 6
            // decimals and invoice cost to 2, and the distributor works on the whole Items list,
            // parents and children together.
            var distributor = new PurchaseInvoiceDistributor(document.Items);
            distributor.Allocate(ParameterType.Netto, ParameterType.QtyTransp, 6);
            distributor.Allocate(ParameterType.Brutto, ParameterType.QtyTransp, 6);
            distributor.Allocate(ParameterType.InvoiceCost, ParameterType.QtyTransp, 2);
        }

        /// <summary>
        /// Loads the two-goods baseline, where every parent has exactly one child whose quantity
        /// matches the parent.
        /// </summary>
        private static CSReceipt LoadImport()
        {
            return Load(BuildImportFile());
        }

        /// <summary>
        /// The duplicated row takes the last position of goods item 1's 31.1 list, and
        /// SetLastRowQuantity then sets it to 3. Children of goods item 1 therefore hold 5 and 3.
        /// </summary>
        private static CSReceipt LoadMultiRow()
        {
            return Load(Xd3TestDeclarationBuilder.Rebuild(
                SourcePath(ImportFileName),
                "cs-receipt-v2-multirow.xd3",
                root =>
                {
                    TrimGoodys(root, 2);
                    Xd3TestDeclarationBuilder.DuplicateFirstGoodsGroup(root, "SPEC-1", 5m, 3m, 40m);
                    SetLastRowQuantity(root, "3");
                }));
        }

        /// <summary>
        /// Loads the transfer declaration trimmed to two goods items, with every 31.1 row left as
        /// it is.
        /// </summary>
        private static CSReceipt LoadTransfer()
        {
            return Load(Xd3TestDeclarationBuilder.Rebuild(
                SourcePath(TransferFileName),
                "cs-receipt-v2-transfer.xd3",
                root => TrimGoodys(root, 2)));
        }

        private static CSReceipt LoadUiTransferWithTwoRows()
        {
            return Load(Xd3TestDeclarationBuilder.Rebuild(
                UiSourcePath(TransferUiFileName),
                "cs-receipt-v2-ui-first-transfer.xd3",
                root =>
                {
                    TrimGoodys(root, 1);
                    // The duplicate gets its own identifier, and the next lines give it a distinct
                    // article and quantity 3, so the two children of the single parent differ in
                    // those fields.
                    Xd3TestDeclarationBuilder.DuplicateFirstGoodsGroup(root, "TEST-9631-SECOND-CHILD", 10m, 9m, 50m);
                    var row = FirstGoodyRows(root).Last();
                    row.SetElementValue("GoodsMarking", "TEST-9631-SECOND-ARTICLE");
                    row.SetElementValue("Quantity", "3");
                }));
        }

        /// <summary>
        /// Every import goes through the database guard first. The document is returned after the
        /// unit of work is disposed, so tests only read its in-memory state.
        /// </summary>
        private static CSReceipt Load(string path)
        {
            // Guard runs before any import so that a non-migrated or wrong database stops the test
            // as inconclusive or failed instead of producing misleading results.
            AssertPostMigrationDatabase();
            using (var context = SessionManager.UnitOfWork())
            {
                return context.CSReceiptRepository().LoadXD3FileV2(path, false);
            }
        }

        /// <summary>
        /// Two gates: the connected database must match, case-insensitively, the name given in the
        /// integration-database environment variable, or the test is marked inconclusive. After
        /// that, the data in it must already be in parent/child form.
        /// </summary>
        private static void AssertPostMigrationDatabase()
        {
            var currentDatabase = SessionManager.Database ?? string.Empty;
            var expectedDatabase = Environment.GetEnvironmentVariable("DALRETRO_9631_INTEGRATION_DATABASE");
            if (string.IsNullOrWhiteSpace(expectedDatabase) ||
                !string.Equals(currentDatabase, expectedDatabase.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                // Assert.Inconclusive throws, so the query below runs only against the expected
                // database.
                Assert.Inconclusive(
                    $"Post-migration тесты требуют {"DALRETRO_9631_INTEGRATION_DATABASE"}, равную текущей одноразовой БД. Текущая БД: '{currentDatabase}'.");
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(SessionManager.Connection.ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // Counts products of CSReceipt documents that break the parent/child shape: a
                    // missing KeyID, a type other than 3 or 4, or a type-3 row whose ParentKeyID
                    // does not point to a type-4 row in the same document.
                    command.CommandText = @"
SELECT COUNT_BIG(*)
FROM Documents.Products p
WHERE EXISTS (SELECT 1 FROM Documents.CSReceipt cs WHERE cs.HeaderID = p.DocumentID)
  AND (
       p.KeyID IS NULL
       OR p.ProductTypeInt NOT IN (3, 4)
       OR (p.ProductTypeInt = 3 AND NOT EXISTS (
           SELECT 1 FROM Documents.Products parent
           WHERE parent.DocumentID = p.DocumentID
             AND parent.KeyID = p.ParentKeyID
             AND parent.ProductTypeInt = 4))
  );";

                    // COUNT_BIG returns bigint, hence the cast to long; any nonzero count fails
                    // the test.
                    var invalidProducts = (long)command.ExecuteScalar();
                    Assert.AreEqual(0L, invalidProducts,
                        "Post-migration suite запрещено запускать до полной миграции CSReceipt parent/child");
                }
            }
        }

        /// <summary>
        /// Returns whatever exception the import raises, of any type, so callers check only its
        /// message. The return after Assert.Fail is never reached, because Fail throws; C# still
        /// requires a value on that path.
        /// </summary>
        private static Exception LoadExpectingError(string path)
        {
            try
            {
                Load(path);
            }
            catch (Exception error)
            {
                return error;
            }

            Assert.Fail("Загрузка должна была завершиться ошибкой");
            return null;
        }

        /// <summary>
        /// With no fixtures directory configured, the test ends as inconclusive; a configured
        /// directory lacking the file is a failure.
        /// </summary>
        private static string SourcePath(string fileName)
        {
            var directory = Environment.GetEnvironmentVariable("DALRETRO_9631_FIXTURES_DIRECTORY");
            if (string.IsNullOrWhiteSpace(directory))
            {
                Assert.Inconclusive(
                    "Реальные клиентские фикстуры не входят в проект. Задайте DALRETRO_9631_FIXTURES_DIRECTORY локальным каталогом с ДТ #9631.");
            }

            var path = Path.Combine(directory, fileName);
            Assert.IsTrue(File.Exists(path), "Не найден локальный файл декларации: " + path);
            return path;
        }

        /// <summary>
        /// Uses the UI fixtures directory when it is set and falls back to the general fixtures
        /// directory otherwise. Only when both are blank does the test become inconclusive.
        /// </summary>
        private static string UiSourcePath(string fileName)
        {
            var directory = Environment.GetEnvironmentVariable("DALRETRO_9631_UI_FIXTURES_DIRECTORY");
            if (string.IsNullOrWhiteSpace(directory))
            {
                directory = Environment.GetEnvironmentVariable("DALRETRO_9631_FIXTURES_DIRECTORY");
            }

            if (string.IsNullOrWhiteSpace(directory))
            {
                Assert.Inconclusive("Задайте DALRETRO_9631_UI_FIXTURES_DIRECTORY локальным каталогом с UI-фикстурами #9631.");
            }

            var path = Path.Combine(directory, fileName);
            Assert.IsTrue(File.Exists(path), "Не найдена UI-фикстура: " + path);
            return path;
        }

        /// <summary>
        /// Parents are the InvoiceProduct rows sorted by FSGoodyNum, which is why tests can index
        /// goods item 1 as [0].
        /// </summary>
        private static List<Product> Parents(CSReceipt document)
        {
            return document.Items.Where(p => p.ProductType == ProductType.InvoiceProduct).OrderBy(p => p.FSGoodyNum).ToList();
        }

        /// <summary>
        /// Children are matched by ParentKeyId against the parent's KeyId with no sorting, so their
        /// order is the order of document.Items.
        /// </summary>
        private static List<Product> Children(CSReceipt document, Product parent)
        {
            return document.Items.Where(p => p.ParentKeyId == parent.KeyId).ToList();
        }

        /// <summary>
        /// Keeps the first count items of Goodys and removes the rest; ToList avoids modifying the
        /// sequence while iterating it.
        /// </summary>
        private static void TrimGoodys(XElement root, int count)
        {
            foreach (var item in root.Element("Goodys").Elements("Item").Skip(count).ToList())
            {
                item.Remove();
            }
        }

        /// <summary>
        /// Descendants walks in document order, so the first List under a GoodsGroupDescription
        /// belongs to the first goods item that has one. Its Item elements are that item's 31.1
        /// rows.
        /// </summary>
        private static IEnumerable<XElement> FirstGoodyRows(XElement root)
        {
            return root.Descendants("GoodsGroupDescription").Elements("List").First().Elements("Item");
        }

        /// <summary>
        /// Changes only the last 31.1 row of that first goods item, which after a duplication is
        /// the added row.
        /// </summary>
        private static void SetLastRowQuantity(XElement root, string quantity)
        {
            FirstGoodyRows(root).Last().SetElementValue("Quantity", quantity);
        }

        private static void SetLastRowUnit(XElement root, string code, string shortName)
        {
            // The unit must already exist on the row; unlike the g41 helper, this one does not
            // create it.
            var unit = FirstGoodyRows(root).Last().Element("Unit");
            Assert.IsNotNull(unit, "У строки 31.1 нет единицы измерения");
            unit.SetElementValue("Code", code);
            unit.SetElementValue("ShortName", shortName);
        }

        /// <summary>
        /// Edits the column 41 unit of goods item 1 and creates the Name element when it is absent,
        /// so the parent gets a unit independent of its 31.1 rows.
        /// </summary>
        private static void SetFirstGoodyG41Unit(XElement root, string code, string shortName)
        {
            var goody = root.Element("Goodys").Elements("Item").First();
            var g41 = goody.Element("g41");
            Assert.IsNotNull(g41, "У первого товара нет графы 41");
            var unit = g41.Element("Name");
            if (unit == null)
            {
                unit = new XElement("Name");
                g41.Add(unit);
            }

            unit.SetElementValue("Code", code);
            unit.SetElementValue("ShortName", shortName);
        }
    }
}
