/*
 * Tests two fills. Context.FillIdentifiers passes identifiers down from the given source rows to
 * the rows below them. FillIdentifiersFSReceipt matches receipt rows to ENS TRU catalog entries by
 * name. Rows are added straight to an FSReceipt and linked through explicit KeyId and ParentKeyId
 * values. The class sets UserFieldsHelper to an empty field type by reflection, unless it is
 * already initialized.
 */
using System;
using System.Linq;
using System.Reflection;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Identifiers
{
    /// <summary>
    /// Заполнение идентификаторов: строки берут идентификатор ближайшей родительской строки-источника;
    /// приход СС — по наименованию из справочника ЕНС ТРУ.
    /// </summary>
    [TestClass]
    public class FillIdentifiersTests
    {
        public class EmptyUserFields { }

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Setup made by another test class is kept, and nothing here is restored afterwards.
            if (UserFieldsHelper.IsInitialized) { return; }
            typeof(UserFieldsHelper).GetField("userFieldsType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields));
            typeof(UserFieldsHelper).GetField("fields", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields).GetFields(BindingFlags.Public | BindingFlags.Instance));
            typeof(UserFieldsHelper).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        [TestMethod]
        public void FillIdentifiers_RowsTakeNearestSourceParentIdentifier_KeepingOwn()
        {
            var receipt = new FSReceipt { DocHeader = new DocHeader(), ReceiptType = 0 };
            // The tree is: categorized (ID-1) has children total (ID-TOTAL) and own (OWN); sub
            // sits under total with no identifier; orphan has no parent.
            var categorized = AddRow(receipt, null, ProductType.Категоризированный, "ID-1");
            var total = AddRow(receipt, categorized, ProductType.TotalProduct, "ID-TOTAL");
            var sub = AddRow(receipt, total, ProductType.SubProduct, null);
            var own = AddRow(receipt, categorized, ProductType.SubProduct, "OWN");
            var orphan = AddRow(receipt, null, ProductType.SimpleProduct, null);

            // Only categorized rows are passed as sources, so ID-TOTAL can never be handed down.
            var sources = receipt.Items.Where(p => p.ProductType == ProductType.Категоризированный).ToList();
            Context.FillIdentifiers(sources, receipt.Items.ToList(), true);

            // Only categorized rows are sources: the total row's own identifier is not passed on.
            Assert.AreEqual("ID-1", sub.FSIdentifier);
            // A row with an identifier of its own keeps it, even though its parent is a source.
            Assert.AreEqual("OWN", own.FSIdentifier);
            Assert.AreEqual("ID-TOTAL", total.FSIdentifier);
            // A row without any source ancestor stays empty.
            Assert.IsTrue(string.IsNullOrEmpty(orphan.FSIdentifier));
            // Only FSIdentifier is filled; IdentifierG31 is left empty.
            Assert.IsTrue(string.IsNullOrEmpty(sub.IdentifierG31));
        }

        [TestMethod]
        public void FillIdentifiersFSReceipt_FillsIncomingRowsByEnsTruName_ReportsMissingAndAmbiguous()
        {
            var receipt = new FSReceipt { DocHeader = new DocHeader(), ReceiptType = 0 };
            // Extra spaces and lower case test that matching ignores both.
            var found = AddNamed(receipt, "  стружка металлическая ", 5m);
            var ambiguous = AddNamed(receipt, "Опилки", 1m);
            var missing = AddNamed(receipt, "Неизвестно", 2m);
            // The name matches 111, but the negative quantity makes this an outgoing row.
            var outgoing = AddNamed(receipt, "Стружка металлическая", -3m);
            // Entry 111 matches the padded lower-case row. Entries 222 and 333 both equal Опилки
            // once case and the trailing space are ignored, which makes that name ambiguous.
            var catalog = new[]
            {
                new EnsTruIdentifier { Identifier = "111", Name = "СТРУЖКА МЕТАЛЛИЧЕСКАЯ" },
                new EnsTruIdentifier { Identifier = "222", Name = "Опилки" },
                new EnsTruIdentifier { Identifier = "333", Name = "опилки " },
            };

            string message;
            var result = Context.FillIdentifiersFSReceipt(receipt, catalog, out message);

            // False is returned because at least one incoming row could not be resolved.
            Assert.IsFalse(result);
            Assert.AreEqual("111", found.FSIdentifier);
            Assert.IsTrue(string.IsNullOrEmpty(ambiguous.FSIdentifier));
            Assert.IsTrue(string.IsNullOrEmpty(missing.FSIdentifier));
            // The outgoing row stays empty even though its name matches a catalog entry.
            Assert.IsTrue(string.IsNullOrEmpty(outgoing.FSIdentifier));
            StringAssert.Contains(message, "Опилки");
            StringAssert.Contains(message, "Неизвестно");
            // The message names only the unresolved incoming rows, so the matched name and the
            // outgoing row are absent.
            Assert.IsFalse(message.Contains("Стружка"));
        }

        private static Product AddRow(FSReceipt receipt, Product parent, ProductType type, string identifier)
        {
            // Items.Add() creates the row inside the receipt's own collection and returns it.
            var product = receipt.Items.Add();
            product.ProductType = type;
            product.KeyId = Guid.NewGuid();
            product.ParentKeyId = parent?.KeyId;
            product.FSIdentifier = identifier;
            return product;
        }

        private static Product AddNamed(FSReceipt receipt, string name, decimal qty)
        {
            var product = receipt.Items.Add();
            product.Name = name;
            product.QtyTransp = qty;
            return product;
        }
    }
}
