/*
 * Tests that merging an imported declaration (DT) into an FS receipt fills manufacturer, country
 * and brutto on the DT row, its 31.1 invoice row and balance rows, while keeping values already
 * present. The merge is a nonpublic static method of Context, invoked by name through reflection.
 * ClassInitialize first forces UserFieldsHelper's private static state to an empty user-field
 * type. Two tests read method IL rather than source: one collects the Product setters reached from
 * LoadXD3File and requires each to be merged or listed in NotMergedByDesign; the other requires
 * the editor to build FSReceipt77 columns through a single CreateColumn call site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Import.DtMerge;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Repository.Internal;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.XD3
{
    [TestClass]
    public class FSReceiptMergeFieldsTests
    {
        /// <summary>
        /// Recursion budget for CollectProductSetters: with 1, LoadXD3File is scanned at depth 1
        /// and each method it calls directly at depth 0, so the callees of those callees are never
        /// opened.
        /// </summary>
        private const int CallDepth = 1;

        /// <summary>
        /// Has no public instance fields, so the field list written into UserFieldsHelper below is
        /// an empty array.
        /// </summary>
        public class EmptyUserFields { }

        /// <summary>
        /// Runs once before this class's tests; if another class already initialized
        /// UserFieldsHelper, its state is left as it is.
        /// </summary>
        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            if (UserFieldsHelper.IsInitialized)
                return;

            Type userFieldsType = typeof(EmptyUserFields);

            // The three private statics are written through reflection by their exact names, so
            // renaming any of them in UserFieldsHelper makes GetField return null and this line
            // throw.
            typeof(UserFieldsHelper)
                .GetField("userFieldsType",
                    BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, userFieldsType);

            typeof(UserFieldsHelper)
                .GetField("fields",
                    BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, userFieldsType.GetFields(BindingFlags.Instance | BindingFlags.Public));

            // The flag is written last, so IsInitialized reports true only after the type and its
            // field list are in place.
            typeof(UserFieldsHelper)
                .GetField("isInitialized",
                    BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, true);
        }

        /// <summary>
        /// Поля, которые парсер приходной ДТ заполняет намеренно и объединение с декларацией на них не влияет.
        /// Поля, не внесенные ни в <see cref="DtMergeFields"/>, ни в этот список, роняют
        /// <see cref="ImportedProductFields_AreEitherMerged_OrListedAsSkipped"/>: именно так ловим ситуацию,
        /// когда кто-то добавляет разбор нового поля ДТ и забывает дописать его в объединение.
        /// </summary>
        private static readonly HashSet<string> NotMergedByDesign = new HashSet<string>(StringComparer.Ordinal)
        {
            // определяют смысл уже распаршенной строки, а не переносятся из декларации
            nameof(Product.ProductType),
            nameof(Product.KeyId),
            nameof(Product.ParentKeyId),
            nameof(Product.FSGoodyNum),
            // привязка к документу/декларации, а не к строке ДТ
            nameof(Product.DocHeader),
            nameof(Product.TnvedDopCode),
            nameof(Product.DopCode)
        };

        /// <summary>
        /// With skipNonEmptyValues true, values missing from the destination come from the source,
        /// and a destination-only value (Netto) survives.
        /// </summary>
        [TestMethod, TestCategory("Xd3Import")]
        public void Merge_FillsManufacturerAndBruttoOfDtAndInvoiceRows()
        {
            var destination = CreateReceiptWithInvoiceRow(out var destinationDtRow, out var destinationInvoiceRow);
            // Netto is set only on the destination, so the final assertion shows the merge does
            // not clear a field that the source leaves unset.
            destinationInvoiceRow.Netto = 500;

            var source = CreateReceiptWithInvoiceRow(out var sourceDtRow, out var sourceInvoiceRow);
            sourceDtRow.Brutto = 1200;
            sourceDtRow.Manufacturer = "ЗАВОД";
            sourceDtRow.Country = new Country { ID = Guid.NewGuid() };
            sourceInvoiceRow.Manufacturer = "ЗАВОД";
            sourceInvoiceRow.Brutto = 1200;

            Assert.IsTrue(Merge("MergeFSReceiptWithDt", destination, source, true),
                "Догрузка должна сообщить об изменениях");

            Assert.AreEqual("ЗАВОД", destinationDtRow.Manufacturer, "Производитель товара ДТ");
            // AreSame, not AreEqual: the destination must receive the very Country instance held
            // by the source row.
            Assert.AreSame(sourceDtRow.Country, destinationDtRow.Country, "Страна происхождения товара ДТ");
            Assert.AreEqual("ЗАВОД", destinationInvoiceRow.Manufacturer, "Производитель");
            Assert.AreEqual(1200m, destinationDtRow.Brutto, "Общий вес брутто товара ДТ");
            Assert.AreEqual(1200m, destinationInvoiceRow.Brutto, "Распределенный вес брутто строки 31.1");
            Assert.AreEqual(500m, destinationInvoiceRow.Netto, "Вес нетто пользователь заполнил сам");
        }

        /// <summary>
        /// The destination already holds Manufacturer and Brutto, so with skipping enabled nothing
        /// may change and Merge must return false.
        /// </summary>
        [TestMethod, TestCategory("Xd3Import")]
        public void Merge_KeepsManualValuesOfInvoiceRow_WhenAskedToSkipThem()
        {
            var destination = CreateReceiptWithInvoiceRow(out var destinationDtRow, out var destinationInvoiceRow);
            destinationDtRow.Brutto = 1;
            destinationInvoiceRow.Manufacturer = "РУЧНАЯ ПРАВКА";
            destinationInvoiceRow.Brutto = 1;

            var source = CreateReceiptWithInvoiceRow(out var sourceDtRow, out var sourceInvoiceRow);
            sourceDtRow.Brutto = 1200;
            sourceInvoiceRow.Manufacturer = "ЗАВОД";
            sourceInvoiceRow.Brutto = 1200;

            // The source DT row has no Manufacturer here, only the invoice row does, so every
            // source value meets a filled destination field.
            Assert.IsFalse(Merge("MergeFSReceiptWithDt", destination, source, true),
                "Переносить нечего — изменений быть не должно");

            Assert.AreEqual("РУЧНАЯ ПРАВКА", destinationInvoiceRow.Manufacturer, "Производитель");
            Assert.AreEqual(1m, destinationDtRow.Brutto, "Ручной общий вес брутто товара ДТ");
            Assert.AreEqual(1m, destinationInvoiceRow.Brutto, "Ручной вес брутто строки 31.1");
        }

        /// <summary>
        /// Passes false, so filled values could be overwritten; even so, a null or zero brutto in
        /// the source must not replace 42.
        /// </summary>
        [TestMethod, TestCategory("Xd3Import")]
        public void Merge_KeepsManualBrutto_WhenDeclarationHasNoWeight()
        {
            var destination = CreateReceiptWithInvoiceRow(out var destinationDtRow, out var destinationInvoiceRow);
            destinationDtRow.Brutto = 42;
            destinationInvoiceRow.Brutto = 42;

            // Декларация без веса: у товара ДТ брутто не задано, у строки 31.1 — ноль.
            var withoutWeight = CreateReceiptWithInvoiceRow(out var sourceDtRow, out var sourceInvoiceRow);
            sourceDtRow.Brutto = null;
            sourceInvoiceRow.Brutto = 0m;

            var changed = Merge("MergeFSReceiptWithDt", destination, withoutWeight, false);

            Assert.AreEqual(42m, destinationDtRow.Brutto, "Ручной общий вес брутто товара ДТ");
            Assert.AreEqual(42m, destinationInvoiceRow.Brutto, "Ручной вес брутто строки 31.1");
            Assert.IsFalse(changed, "Переносить нечего: веса в декларации нет");
        }

        /// <summary>
        /// A zero brutto counts as empty: despite skipNonEmptyValues being true, 0 on both
        /// destination rows is replaced by 1200.
        /// </summary>
        [TestMethod, TestCategory("Xd3Import")]
        public void Merge_FillsBrutto_OverZeroLeftByDeclarationWithoutWeight()
        {
            var destination = CreateReceiptWithInvoiceRow(out var destinationDtRow, out var destinationInvoiceRow);
            destinationDtRow.Brutto = 0;
            destinationInvoiceRow.Brutto = 0;

            var source = CreateReceiptWithInvoiceRow(out var sourceDtRow, out var sourceInvoiceRow);
            sourceDtRow.Brutto = 1200;
            sourceInvoiceRow.Brutto = 1200;

            Assert.IsTrue(Merge("MergeFSReceiptWithDt", destination, source, true),
                "Догрузка должна сообщить об изменениях");

            Assert.AreEqual(1200m, destinationDtRow.Brutto, "Общий вес брутто товара ДТ");
            Assert.AreEqual(1200m, destinationInvoiceRow.Brutto, "Вес брутто строки 31.1");
        }

        /// <summary>
        /// The destination is a balance receipt (ReceiptType 0) with one row and no DT/invoice
        /// pair; the source is an ordinary receipt (type 1).
        /// </summary>
        [TestMethod, TestCategory("Xd3Import")]
        public void Merge_FillsManufacturerOfBalanceReceiptRow()
        {
            var destination = CreateBalanceReceipt(out var destinationRow);

            var source = CreateReceiptWithInvoiceRow(out var sourceInvoiceRow);
            // RegNum1 and RegNum3 equal the first and last segments of the balance row's FSNumDT
            // built in CreateBalanceReceipt.
            source.RegNum1 = "12345";
            source.DocHeader.EventDate = new DateTime(2026, 1, 1);
            source.RegNum3 = "0000001";
            sourceInvoiceRow.Manufacturer = "ЗАВОД";

            Assert.IsTrue(Merge("MergeFSReceiptWithDt", destination, source, true),
                "Догрузка должна сообщить об изменениях");

            Assert.AreEqual("ЗАВОД", destinationRow.Manufacturer, "Производитель");
        }

        [TestMethod, TestCategory("Xd3Import")]
        public void FSReceipt77Columns_UseTheSameSchemaAsMerge()
        {
            var columns = DtMergeFields.FSReceipt77Columns.ToList();

            // Equal counts before and after Distinct mean no ParameterType occurs twice; one
            // duplicate makes Distinct one shorter.
            Assert.AreEqual(columns.Count, columns.Select(column => column.ParameterType).Distinct().Count(),
                "В схеме FSReceipt77 не должно быть повторяющихся колонок");

            // Каждая колонка либо переносится объединением с ДТ (обе строки ФС-чека), либо осознанно исключена с причиной.
            foreach (var column in columns.Where(c => c.MergeField != null))
            {
                // A column's merge field must appear in both the parent DT row list and the 31.1
                // row list; being in only one fails.
                CollectionAssert.Contains(DtMergeFields.FSReceiptDtRow, column.MergeField,
                    "Колонка не попала в merge родительского товара: " + column.ParameterType);
                CollectionAssert.Contains(DtMergeFields.FSReceiptInvoiceRow, column.MergeField,
                    "Колонка не попала в merge строки 31.1: " + column.ParameterType);
            }

            var withoutMerge = columns
                .Where(column => column.MergeField == null)
                .Select(column => column.ParameterType)
                .ToArray();
            // AreEquivalent ignores order but not membership: exactly these two columns may lack a
            // merge field, so a third one, or merging either of these, fails.
            CollectionAssert.AreEquivalent(
                new[] { ParameterType.FSUnitOfMeasurement, ParameterType.TnvedParent },
                withoutMerge,
                "Колонка без merge допустима только с осознанной причиной");
            // Each column without a merge field must carry a non-blank reason.
            Assert.IsTrue(columns.Where(column => column.MergeField == null)
                .All(column => !string.IsNullOrWhiteSpace(column.NotMergedReason)));

            // Таблица редактора и объединение построены по общей схеме, а не по разным кускам кода.
            var createColumns = typeof(VProductsEditor).GetMethod("CreateFSReceipt77Columns",
                BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.IsNotNull(createColumns, "Не найден метод создания колонок FSReceipt77");
            // CountCalls counts call sites in IL, so a loop over FSReceipt77Columns calling
            // CreateColumn once gives 1, while any extra direct CreateColumn call makes 2 and
            // fails.
            Assert.AreEqual(1, CountCalls(createColumns, typeof(VProductsEditor), "CreateColumn"),
                "Колонки FSReceipt77 нужно добавлять через DtMergeFields.FSReceipt77Columns: " +
                "тогда они автоматически попадут и в таблицу, и в merge");
        }

        /// <summary>
        /// Набор полей, которые единожды заполняет ДТ, должен совпадать с тем, что переносит объединение
        /// приходной ДТ и строки 31.1 (<see cref="DtMergeFields"/>).
        /// </summary>
        [TestMethod, TestCategory("Xd3Import")]
        public void ImportedProductFields_AreEitherMerged_OrListedAsSkipped()
        {
            // The lower bound guards against the IL scan finding almost nothing, for example when
            // parsing moves beyond CallDepth; the untracked check below would then pass with
            // nothing checked.
            HashSet<string> filled = GetProductFieldsFilledByImport();
            Assert.IsTrue(filled.Count >= 15,
                "Не удалось прочитать, какие поля товара заполняет разбор приходной ДТ. " +
                "Проверьте сам тест: найдено полей — " + filled.Count);

            // Property names from all three merge lists are pooled, so a field counts as merged if
            // any list names it.
            var merged = new HashSet<string>(
                DtMergeFields.FSReceiptDtRow
                    .Concat(DtMergeFields.FSReceiptInvoiceRow)
                    .Concat(DtMergeFields.FSBalanceReceiptRow)
                    .SelectMany(field => field.PropertyNames),
                StringComparer.Ordinal);

            // Ordinal sorting keeps the failure message stable between runs.
            var untracked = filled
                .Where(name => !merged.Contains(name) && !NotMergedByDesign.Contains(name))
                .OrderBy(name => name, StringComparer.Ordinal)
                .ToList();

            Assert.AreEqual(0, untracked.Count,
                "Разбор приходной ДТ заполняет поля, которых догрузка не переносит: " +
                string.Join(", ", untracked) + ". " +
                "Добавьте их в DtMergeFields — тогда объединение с ДТ увидит изменения, — " +
                "либо в список NotMergedByDesign этого теста, если переносить их не нужно.");
        }

        /// <summary>
        /// Находит сеттеры <see cref="Product"/>, которые разбор приходной ДТ
        /// (<see cref="FSReceiptRepository.LoadXD3File"/>) вызывает для разобранной строки.
        ///
        /// Считывание идет по телу метода, а не по его исходнику: набор не теряется от переформатирования,
        /// переименований локальных переменных и выделения частей разбора в вызываемые методы.
        /// Глубина обхода вызываемых методов ограничена — разбор ведомостей и номенклатуры к товарам ДТ не
        /// относится и не должен попадать в набор.
        /// </summary>
        private static HashSet<string> GetProductFieldsFilledByImport()
        {
            MethodInfo loadXd3File = typeof(FSReceiptRepository)
                .GetMethod(nameof(FSReceiptRepository.LoadXD3File), BindingFlags.Instance | BindingFlags.Public);
            Assert.IsNotNull(loadXd3File, "Не найден разбор приходной ДТ");

            var filled = new HashSet<string>(StringComparer.Ordinal);

            // A fresh visited set is shared by the whole recursion, so each method is scanned at
            // most once.
            CollectProductSetters(loadXd3File, depth: CallDepth, filled, new HashSet<MethodBase>());

            return filled;
        }

        /// <summary>
        /// Количество вызовов метода в теле другого метода.
        ///
        /// Считывание идет по IL, а не по тексту исходника: переименования локальных переменных и
        /// переформатирование кода не отражаются на результате, а выделение повторяющегося куска кода в
        /// вызываемый метод — отражается как положено, в том числе если метод вызывается несколько раз.
        /// </summary>
        private static int CountCalls(MethodBase method, Type declaringType, string methodName)
        {
            // GetMethodBody returns null for abstract or extern methods; here that fails the test
            // instead of returning zero.
            MethodBody body = method.GetMethodBody();
            Assert.IsNotNull(body, "У метода нет тела: " + method.Name);

            int count = 0;
            byte[] il = body.GetILAsByteArray();
            Module module = method.Module;

            // i + 4 < il.Length guarantees four operand bytes after the opcode; with 10 bytes the
            // last i is 5 and the operand is bytes 6 to 9. Bytes are tried one at a time, not
            // instruction by instruction.
            for (int i = 0; i + 4 < il.Length; i++)
            {
                // call (0x28) и callvirt (0x6F) с аргументом-токеном.
                if (il[i] != 0x28 && il[i] != 0x6F)
                    continue;

                MethodBase callee;
                try
                {
                    // The four bytes after the opcode are read as a metadata token; a position
                    // whose bytes are not a method token makes ResolveMethod throw, and the catch
                    // moves on.
                    callee = module.ResolveMethod(BitConverter.ToInt32(il, i + 1));
                }
                catch (ArgumentException)
                {
                    continue;
                }

                // Matching is by declaring type and name only, so calls to any overload of
                // methodName are counted.
                if (callee != null
                    && callee.DeclaringType == declaringType
                    && callee.Name == methodName)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Scans a method's IL for calls to Product setters, adding property names to setters, and
        /// descends into callees from Product's assembly while depth is above zero.
        /// </summary>
        private static void CollectProductSetters(MethodBase method, int depth, HashSet<string> setters, HashSet<MethodBase> visited)
        {
            // Add returns false for a method already scanned, which stops repeats and call cycles.
            if (!visited.Add(method))
                return;

            MethodBody body;
            try
            {
                body = method.GetMethodBody();
            }
            catch (InvalidOperationException)
            {
                return; // нет тела IL — пропускаем
            }

            // Abstract and extern methods have no body and are skipped.
            if (body == null)
                return;

            byte[] il = body.GetILAsByteArray();
            Module module = method.Module;

            for (int i = 0; i + 4 < il.Length; i++)
            {
                // call (0x28) и callvirt (0x6F) с аргументом-токеном
                if (il[i] != 0x28 && il[i] != 0x6F)
                    continue;

                MethodBase callee;
                try
                {
                    callee = module.ResolveMethod(BitConverter.ToInt32(il, i + 1));
                }
                catch (ArgumentException)
                {
                    continue; // операнд-токен ссылается на поле/тип, а не на метод
                }

                if (callee == null || callee.DeclaringType == null)
                    continue;

                // Calls on Product itself are recorded, not followed; only setters count, and the
                // name loses its prefix, so set_Brutto adds Brutto while getters add nothing.
                if (callee.DeclaringType == typeof(Product))
                {
                    if (callee.Name.StartsWith("set_", StringComparison.Ordinal))
                        setters.Add(callee.Name.Substring("set_".Length));
                    continue;
                }

                // Only callees from Product's assembly are followed, so framework calls are never
                // opened, and each level lowers the depth by one.
                if (depth > 0 && callee.DeclaringType.Assembly == typeof(Product).Assembly)
                    CollectProductSetters(callee, depth - 1, setters, visited);
            }
        }

        /// <summary>
        /// Overload for tests that need only the invoice row; the DT row is discarded.
        /// </summary>
        private static FSReceipt CreateReceiptWithInvoiceRow(out Product invoiceRow)
        {
            return CreateReceiptWithInvoiceRow(out _, out invoiceRow);
        }

        /// <summary>
        /// Builds a receipt of type 1 with a SimpleProduct DT row and an InvoiceProduct child that
        /// points to it through ParentKeyId; both share FSGoodyNum 1 and InvoiceCost 1000.
        /// </summary>
        private static FSReceipt CreateReceiptWithInvoiceRow(out Product dtProduct, out Product invoiceRow)
        {
            var receipt = CreateReceipt(1);

            dtProduct = receipt.Items.Add();
            dtProduct.ProductType = ProductType.SimpleProduct;
            dtProduct.KeyId = Guid.NewGuid();
            dtProduct.FSGoodyNum = 1;
            dtProduct.InvoiceCost = 1000;

            invoiceRow = receipt.Items.Add();
            invoiceRow.ProductType = ProductType.InvoiceProduct;
            invoiceRow.ParentKeyId = dtProduct.KeyId;
            invoiceRow.FSGoodyNum = 1;
            invoiceRow.FSIdentifier = "VIN-1";
            invoiceRow.InvoiceCost = 1000;

            return receipt;
        }

        /// <summary>
        /// Builds a receipt of type 0 with one row identified by FSNumDT, FSGoodyNum and
        /// FSIdentifier; ProductType is left unset.
        /// </summary>
        private static FSReceipt CreateBalanceReceipt(out Product row)
        {
            var receipt = CreateReceipt(0);

            row = receipt.Items.Add();
            row.FSNumDT = "12345/010126/0000001";
            row.FSGoodyNum = 1;
            row.FSIdentifier = "VIN-1";
            row.QtyTransp = 1;

            return receipt;
        }

        /// <summary>
        /// The receipt is also added to its header's FSReceipts, so header and receipt refer to
        /// each other.
        /// </summary>
        private static FSReceipt CreateReceipt(int? receiptType)
        {
            var receipt = new FSReceipt
            {
                DocHeader = new DocHeader(),
                ReceiptType = receiptType
            };
            receipt.DocHeader.FSReceipts.Add(receipt);
            return receipt;
        }

        /// <summary>
        /// Looks up a nonpublic static method of Context by name and invokes it with target, source
        /// and the skip flag; the boxed result is unboxed to bool, which throws if that method
        /// returns anything else.
        /// </summary>
        private static bool Merge(string methodName, object target, object source, bool skipNonEmptyValues)
        {
            MethodInfo method = typeof(Context).GetMethod(methodName,
                BindingFlags.Static | BindingFlags.NonPublic);

            Assert.IsNotNull(method, "Не найден метод слияния документов: " + methodName);
            return (bool)method.Invoke(null, new object[] { target, source, skipNonEmptyValues });
        }
    }
}
