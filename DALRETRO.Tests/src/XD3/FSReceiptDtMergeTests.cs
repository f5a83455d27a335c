/*
 * Tests Context.MergeFSReceiptWithDt, a private static method reached by reflection. It receives a
 * target receipt, a source receipt laid out like a loaded declaration, and true, and it returns
 * whether anything changed. The test checks that goods are matched by FSGoodyNum whatever their
 * position and that their 31.1 rows are matched by order. It also checks that values are copied
 * over and that a Manufacturer already set in the target is kept. ClassInitialize fills
 * UserFieldsHelper by reflection in the same way as the other XD3 tests.
 */
using System;
using System.Reflection;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.XD3
{
    /// <summary>
    /// Объединение прихода ФС из ДТ с ДТ: товары ДТ сопоставляются по № товара, строки 31.1 — по порядку.
    /// </summary>
    [TestClass]
    public class FSReceiptDtMergeTests
    {
        /// <summary>
        /// Has no public instance fields, so the helper gets an empty field list.
        /// </summary>
        public class EmptyUserFields { }

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Skips setup if an earlier test class already initialized the helper.
            if (UserFieldsHelper.IsInitialized) { return; }
            typeof(UserFieldsHelper).GetField("userFieldsType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields));
            typeof(UserFieldsHelper).GetField("fields", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields).GetFields(BindingFlags.Public | BindingFlags.Instance));
            typeof(UserFieldsHelper).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        [TestMethod]
        public void MergeFSReceiptWithDt_FillsGoodsByNumberAndTheirRowsByOrder_KeepingManualValues()
        {
            var target = CreateReceipt();
            // Goods 2 is added before goods 1 in the target, so a correct result shows matching by
            // number rather than by position.
            var targetGoody2 = AddParent(target, 2);
            // A manual value that the merge must keep even though the source brings a different
            // Manufacturer.
            targetGoody2.Manufacturer = "РУЧНАЯ ПРАВКА";
            var targetGoody1 = AddParent(target, 1);
            var targetRow1 = AddChild(target, targetGoody1);
            var targetRow2 = AddChild(target, targetGoody1);

            // Declaration as LoadXD3File builds it: goods rows first, each followed by its 31.1 rows.
            var source = CreateReceipt();
            var sourceGoody1 = AddParent(source, 1);
            sourceGoody1.Brutto = 120m;
            sourceGoody1.DutySum = 15m;
            AddChild(source, sourceGoody1).FSIdentifier = "VIN-A";
            // The second source row carries both an identifier and a cost, so the test can tell
            // that rows are paired by order.
            var secondRow = AddChild(source, sourceGoody1);
            secondRow.FSIdentifier = "VIN-B";
            secondRow.InvoiceCost = 700m;
            var sourceGoody2 = AddParent(source, 2);
            sourceGoody2.Manufacturer = "ЗАВОД";
            sourceGoody2.Netto = 80m;

            // The private method is found by name; renaming it or changing its parameters makes
            // GetMethod return null and the test fail.
            var changed = (bool)typeof(Context)
                .GetMethod("MergeFSReceiptWithDt", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { target, source, true });

            Assert.IsTrue(changed);
            Assert.AreEqual(120m, targetGoody1.Brutto);
            Assert.AreEqual(15m, targetGoody1.DutySum);
            Assert.AreEqual("VIN-A", targetRow1.FSIdentifier);
            Assert.AreEqual("VIN-B", targetRow2.FSIdentifier);
            Assert.AreEqual(700m, targetRow2.InvoiceCost);
            // The first source row had no invoice cost, so the first target row stays null.
            Assert.IsNull(targetRow1.InvoiceCost);
            Assert.AreEqual(80m, targetGoody2.Netto);
            // "ЗАВОД" from the source does not replace the value already in the target.
            Assert.AreEqual("РУЧНАЯ ПРАВКА", targetGoody2.Manufacturer);
        }

        private static FSReceipt CreateReceipt()
        {
            // The receipt and its header reference each other, as the domain model expects.
            var receipt = new FSReceipt { DocHeader = new DocHeader(), ReceiptType = 1 };
            receipt.DocHeader.FSReceipts.Add(receipt);
            return receipt;
        }

        /// <summary>
        /// Goods lines are SimpleProduct with their own KeyId.
        /// </summary>
        private static Product AddParent(FSReceipt receipt, int goodyNum)
        {
            var product = receipt.Items.Add();
            product.ProductType = ProductType.SimpleProduct;
            product.KeyId = Guid.NewGuid();
            product.FSGoodyNum = goodyNum;
            return product;
        }

        /// <summary>
        /// 31.1 rows are InvoiceProduct, linked to their goods line by ParentKeyId and sharing its
        /// goods number.
        /// </summary>
        private static Product AddChild(FSReceipt receipt, Product parent)
        {
            var product = receipt.Items.Add();
            product.ProductType = ProductType.InvoiceProduct;
            product.KeyId = Guid.NewGuid();
            product.ParentKeyId = parent.KeyId;
            product.FSGoodyNum = parent.FSGoodyNum;
            return product;
        }
    }
}
