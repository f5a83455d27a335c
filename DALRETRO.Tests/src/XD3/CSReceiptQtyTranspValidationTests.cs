/*
 * Tests CSRegistryContext.ValidateCSReceiptQtyTransp and GetCSReceiptQtyTranspLoadWarning on a
 * receipt whose goods lines (parents) have 31.1 rows (children). Children are linked by
 * ParentKeyId and share the parent's FSGoodyNum. The check compares the children's QtyTransp sum
 * and unit with the parent's and reports each differing goods number in a quantity or unit
 * message. ClassInitialize fills UserFieldsHelper's private static fields by reflection, so the
 * domain objects can be built with no user fields.
 */
using System;
using System.Reflection;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.XD3
{
    /// <summary>
    /// Проверка количества прихода СВХ: сумма строк 31.1 и их единицы сравниваются с товаром ДТ.
    /// </summary>
    [TestClass]
    public class CSReceiptQtyTranspValidationTests
    {
        /// <summary>
        /// Has no public instance fields, so the fields array set in ClassInitialize is empty.
        /// </summary>
        public class EmptyUserFields { }

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Another test class that ran first may already have set the helper up, in which case
            // nothing is overwritten.
            if (UserFieldsHelper.IsInitialized) { return; }
            typeof(UserFieldsHelper).GetField("userFieldsType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields));
            typeof(UserFieldsHelper).GetField("fields", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields).GetFields(BindingFlags.Public | BindingFlags.Instance));
            // The flag is set after the type and fields, so a true flag always comes with both
            // filled.
            typeof(UserFieldsHelper).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        /// <summary>
        /// Only the codes differ between the two units; the IDs are random per run.
        /// </summary>
        private static readonly Unit Pieces = new Unit { ID = Guid.NewGuid(), Code = "796" };
        private static readonly Unit Kilograms = new Unit { ID = Guid.NewGuid(), Code = "166" };

        [TestMethod]
        public void ValidateCSReceiptQtyTransp_ReportsOnlyTheGoodyThatDiffers()
        {
            var document = new CSReceipt { DocHeader = new DocHeader() };
            document.DocHeader.CSReceipts.Add(document);
            // Goods 1: children 2 + 3 = 5 pieces match the parent's 5 pieces, so it must not be
            // reported.
            var matching = AddParent(document, 1, 5m, Pieces);
            AddChild(document, matching, 2m, Pieces);
            AddChild(document, matching, 3m, Pieces);
            // Goods 2: one child of 3 kilograms against 5 pieces fails both the sum and the unit
            // check.
            var differing = AddParent(document, 2, 5m, Pieces);
            AddChild(document, differing, 3m, Kilograms);

            CSRegistryContext.ValidateCSReceiptQtyTransp(document, out var qtyMessage, out var unitMessage);

            StringAssert.Contains(qtyMessage, "Товар № 2: не сходится сумма количества");
            StringAssert.DoesNotMatch(qtyMessage, new System.Text.RegularExpressions.Regex("Товар № 1"));
            StringAssert.Contains(unitMessage, "Товар № 2: единица измерения");
            // The load warning is expected to contain the unit message text.
            StringAssert.Contains(CSRegistryContext.GetCSReceiptQtyTranspLoadWarning(document), unitMessage);
        }

        [TestMethod]
        public void ValidateCSReceiptQtyTransp_GivesEmptyMessages_WhenRowsAgree()
        {
            var document = new CSReceipt { DocHeader = new DocHeader() };
            document.DocHeader.CSReceipts.Add(document);
            var parent = AddParent(document, 1, 5m, Pieces);
            AddChild(document, parent, 5m, Pieces);

            CSRegistryContext.ValidateCSReceiptQtyTransp(document, out var qtyMessage, out var unitMessage);

            // Agreeing rows give empty strings, not null.
            Assert.AreEqual("", qtyMessage);
            Assert.AreEqual("", unitMessage);
            Assert.AreEqual("", CSRegistryContext.GetCSReceiptQtyTranspLoadWarning(document));
        }

        private static Product AddParent(CSReceipt document, int goodyNum, decimal qty, Unit unit)
        {
            // KeyId is a fresh Guid so that children can point to this parent through ParentKeyId.
            var product = document.Items.Add();
            product.KeyId = Guid.NewGuid();
            product.FSGoodyNum = goodyNum;
            product.QtyTransp = qty;
            product.Unit = unit;
            return product;
        }

        private static void AddChild(CSReceipt document, Product parent, decimal qty, Unit unit)
        {
            var product = document.Items.Add();
            product.ParentKeyId = parent.KeyId;
            // The child copies the parent's goods number, as the validation groups rows by it.
            product.FSGoodyNum = parent.FSGoodyNum;
            product.QtyTransp = qty;
            product.Unit = unit;
        }
    }
}
