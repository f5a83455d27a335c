/*
 * Checks on a real XD3 sample that merging a declaration into an empty FS receipt carries over
 * every source value. The sample is rebuilt into a temporary file with regime ИМ 77 and without
 * G40. It is loaded as an FSReceipt, its costs are allocated, and it is merged into a target that
 * has only the same parent and child row structure. The private MergeFSReceiptWithDt is called by
 * reflection. Every field of the DtMergeFields row lists is then compared property by property,
 * with parents paired by FSGoodyNum and children paired by position. The titles of the fields
 * actually compared are collected, to prove that origin country and manufacturer took part and
 * reached the parent product.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Core;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using Assert = Microsoft.VisualStudio.TestTools.UnitTesting.Assert;
using CollectionAssert = Microsoft.VisualStudio.TestTools.UnitTesting.CollectionAssert;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.XD3
{
    /// <summary>
    /// DeploymentItem copies the sample declaration into the test output folder, where SourcePath
    /// expects to find it.
    /// </summary>
    [TestClass]
    [Microsoft.VisualStudio.TestTools.UnitTesting.DeploymentItem(@"TestData\Declarations\Образец ИМ4077.xd3")]
    public class FSReceiptRealXd3MergeTests : BaseDbTest
    {
        private const string SourceFileName = "Образец ИМ4077.xd3";

        [TestMethod]
        [TestCategory("Xd3Import")]
        public void Merge_TransfersEveryXd3ValueShownInFSReceipt77()
        {
            // Rebuild writes an edited copy of the sample, changed by the lambda, to a new file
            // whose path is returned.
            var path = Xd3TestDeclarationBuilder.Rebuild(SourcePath(), "fs-receipt-all-fields-im77.xd3", root =>
            {
                Xd3TestDeclarationBuilder.SetRegime(root, "ИМ", "77");
                Xd3TestDeclarationBuilder.RemoveG40(root);
            });
            FSReceipt source;
            // The temporary file is deleted even when loading throws, so a failed run leaves no
            // rebuilt declaration behind.
            try { source = LoadReceipt(path); }
            finally { File.Delete(path); }
            // The allocation runs on the source items before the merge, so the source already
            // holds the allocated values that the comparison later expects to see in the target.
            new PurchaseInvoiceDistributor(source.Items).Allocate(ParameterType.TotalCost, ParameterType.TotalCustomsCost, 6);
            var target = CreateEmptyReceiptWithSameRows(source);

            // The target holds no values, so with skipNonEmptyValues set every source value is
            // eligible to be copied, and the merge must report a change.
            Assert.IsTrue(Merge(target, source, true), "Догрузка настоящей XD3 должна изменить документ");

            var checkedFields = new HashSet<string>(StringComparer.Ordinal);
            var sourceParents = Parents(source);
            var targetParents = Parents(target);
            // Single throws if a target parent with the same FSGoodyNum is missing or duplicated.
            // Children are compared by position after both lists are sorted by OrderView.
            for (var p = 0; p < sourceParents.Count; p++)
            {
                var sourceParent = sourceParents[p];
                var targetParent = targetParents.Single(x => x.FSGoodyNum == sourceParent.FSGoodyNum);
                AssertMergedFields(targetParent, sourceParent, DALRETRO.AppServices.Import.DtMerge.DtMergeFields.FSReceiptDtRow, checkedFields);
                var sourceChildren = Children(source, sourceParent);
                var targetChildren = Children(target, targetParent);
                Assert.AreEqual(sourceChildren.Count, targetChildren.Count, "Количество строк 31.1");
                for (var c = 0; c < sourceChildren.Count; c++)
                {
                    AssertMergedFields(targetChildren[c], sourceChildren[c], DALRETRO.AppServices.Import.DtMerge.DtMergeFields.FSReceiptInvoiceRow, checkedFields);
                }
            }

            // Доказательство на реальных данных: ненулевые значения внутри сложных
            // коллекций теперь также обязаны совпасть, а не только числа и тексты верхнего уровня.
            CollectionAssert.Contains(checkedFields.ToList(), DALRETRO.AppServices.Import.DtMerge.DtMergeFields.OriginCountry.Title,
                "В тестовой XD3 должна реально проверяться страна происхождения");
            // Titles enter checkedFields only when a non-empty source value was compared, so these
            // asserts fail if the sample has no country or manufacturer at all.
            CollectionAssert.Contains(checkedFields.ToList(), DALRETRO.AppServices.Import.DtMerge.DtMergeFields.Manufacturer.Title,
                "В тестовой XD3 должен реально проверяться производитель");

            // После миграции поля живут в 31.1, но распределение ДТ обязано поднять
            // их на одноименные поля родительского товара.
            var firstSourceParent = sourceParents.First();
            // The parent fields are compared only for the first parent in FSGoodyNum order.
            var firstMigratedParent = targetParents.Single(x => x.FSGoodyNum == firstSourceParent.FSGoodyNum);
            Assert.IsNotNull(firstSourceParent.Country, "В исходной XD3 должна быть страна происхождения");
            Assert.AreEqual(firstSourceParent.OriginCountryId, firstMigratedParent.OriginCountryId, "Страна происхождения родительского товара");
            Assert.IsFalse(string.IsNullOrWhiteSpace(firstSourceParent.Manufacturer), "Чистый импорт должен поднять производителя на родительский товар");
            Assert.AreEqual(firstSourceParent.Manufacturer, firstMigratedParent.Manufacturer, "Производитель родительского товара");
        }

        /// <summary>
        /// Each distinct field may map to several Product properties, looked up by name through
        /// reflection. A missing property fails the test, and null or whitespace source values are
        /// skipped. A title is recorded only when at least one property was compared; for example,
        /// a field with two properties of which only one is filled in the source still counts once.
        /// </summary>
        private static void AssertMergedFields(Product target, Product source, IEnumerable<DALRETRO.AppServices.Import.DtMerge.ProductMergeField> fields, HashSet<string> checkedFields)
        {
            foreach (var field in fields.Distinct())
            {
                var any = false;
                foreach (var propertyName in field.PropertyNames)
                {
                    var property = typeof(Product).GetProperty(propertyName);
                    Assert.IsNotNull(property, "Не найдено свойство товара: " + propertyName);
                    var sourceValue = property.GetValue(source, null);
                    if (sourceValue == null || (sourceValue is string && string.IsNullOrWhiteSpace((string)sourceValue))) continue;
                    var actualValue = property.GetValue(target, null);
                    Assert.AreEqual(sourceValue, actualValue, field.Title + ": свойство " + propertyName);
                    any = true;
                }
                if (any) checkedFields.Add(field.Title);
            }
        }

        private static FSReceipt LoadReceipt(string path)
        {
            // Loads the declaration through a repository of a fresh unit of work, which is
            // disposed once the receipt is returned.
            using (var uow = DALRETRO.AppServices.Context.SessionManager.UnitOfWork())
                return uow.FSReceiptRepository().LoadXD3File(path, true, false);
        }

        /// <summary>
        /// Copies structure only: each parent gets a new KeyId and its FSGoodyNum, and each child
        /// gets its FSGoodyNum and a ParentKeyId remapped to the new parent. All data values are
        /// left empty for the merge to fill. The receipt is also added to its own DocHeader's
        /// FSReceipts.
        /// </summary>
        private static FSReceipt CreateEmptyReceiptWithSameRows(FSReceipt source)
        {
            var target = new FSReceipt { DocHeader = new DocHeader(), ReceiptType = 1 };
            target.DocHeader.FSReceipts.Add(target);
            var parentMap = new Dictionary<Guid, Product>();
            foreach (var parent in Parents(source))
            {
                var copy = target.Items.Add();
                copy.ProductType = ProductType.SimpleProduct;
                copy.KeyId = Guid.NewGuid();
                copy.FSGoodyNum = parent.FSGoodyNum;
                parentMap[parent.KeyId.Value] = copy;
            }
            // Children are added after all parents, so parentMap already holds every new parent. A
            // child whose parent is not a SimpleProduct throws KeyNotFoundException here.
            foreach (var child in source.Items.Where(x => x.ProductType == ProductType.InvoiceProduct))
            {
                var copy = target.Items.Add();
                copy.ProductType = ProductType.InvoiceProduct;
                copy.ParentKeyId = parentMap[child.ParentKeyId.Value].KeyId;
                copy.FSGoodyNum = child.FSGoodyNum;
            }
            return target;
        }

        /// <summary>
        /// Sorting by FSGoodyNum and then OrderView gives source and target the same parent order,
        /// which the loop over sourceParents relies on.
        /// </summary>
        private static List<Product> Parents(FSReceipt receipt)
        {
            return receipt.Items
                .Where(x => x.ProductType == ProductType.SimpleProduct)
                .OrderBy(x => x.FSGoodyNum)
                .ThenBy(x => x.OrderView)
                .ToList();
        }

        private static List<Product> Children(FSReceipt receipt, Product parent)
        {
            return receipt.Items
                .Where(x => x.ProductType == ProductType.InvoiceProduct && x.ParentKeyId == parent.KeyId)
                .OrderBy(x => x.OrderView)
                .ToList();
        }

        /// <summary>
        /// MergeFSReceiptWithDt is a non-public static method of Context and is reached through
        /// reflection. If it is renamed or its signature changes, the assert or the Invoke call
        /// fails.
        /// </summary>
        private static bool Merge(FSReceipt target, FSReceipt source, bool skipNonEmptyValues)
        {
            var method = typeof(DALRETRO.AppServices.Context).GetMethod(
                "MergeFSReceiptWithDt",
                BindingFlags.NonPublic | BindingFlags.Static);
            Assert.IsNotNull(method, "Не найден метод слияния приходной ДТ");
            return (bool)method.Invoke(null, new object[] { target, source, skipNonEmptyValues });
        }

        private static string SourcePath()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SourceFileName);
            Assert.IsTrue(File.Exists(path), "Не найден тестовый файл декларации: " + path);
            return path;
        }
    }
}
