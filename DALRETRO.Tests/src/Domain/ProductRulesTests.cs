/*
 * Checks domain rules of documents and goods lines with no database. It covers change tracking
 * from a line to its header, XML round trip of a specification, and the graph 44 document text of
 * a warehouse product. It also covers cloning of documents and headers, and the position-based
 * operations of ProductItems. ClassInitialize runs first and puts UserFieldsHelper into an
 * initialized state by reflection, so products can be created without loading user fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AwesomeAssertions;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    /// <summary>
    /// Rules of goods lines and documents that run without a database.
    /// </summary>
    [TestClass]
    public class ProductRulesTests : BaseTest
    {
        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Leaves an already initialized helper alone, so a real setup made earlier in the same
            // run is not overwritten.
            if (UserFieldsHelper.IsInitialized)
                return;

            // Products are created without the usual user-field setup: the private static fields
            // of UserFieldsHelper are set by reflection to a type with no user fields.
            typeof(UserFieldsHelper).GetField("userFieldsType", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, typeof(EmptyUserFields));
            // GetField returns null if a private field is renamed, and SetValue then throws
            // NullReferenceException.
            typeof(UserFieldsHelper).GetField("fields", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, typeof(EmptyUserFields).GetFields(BindingFlags.Instance | BindingFlags.Public));
            // The flag is set last, so a failure in the lines above does not leave the helper
            // marked initialized with its fields unset.
            typeof(UserFieldsHelper).GetField("isInitialized", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, true);
        }

        /// <summary>
        /// Has no public instance fields, so the fields array set above is empty.
        /// </summary>
        public class EmptyUserFields { }

        [TestMethod]
        public void Product_Change_MarksSavedLineModifiedAndNotifiesHeader()
        {
            var header = new DocHeader();
            var product = new ProductItems(header).Add();
            // Marks the new line as loaded, so the edit below is its only change.
            product.State = PersistentState.Unchanged;
            var headerChanges = new List<string>();
            // Subscribed after Add, so only notifications caused by the edit are collected.
            header.PropertyChanged += (sender, e) => headerChanges.Add(e.PropertyName);

            product.Name = "Ноутбук";

            // A saved line that is edited must be written on the next save, and the header shows
            // its lines as changed.
            product.State.Should().Be(PersistentState.Modified);
            headerChanges.Should().Contain(nameof(DocHeader.Products));
        }

        [TestMethod]
        public void Specification_XmlRoundTrip_KeepsHeaderAndLines()
        {
            // Deserialize fills an existing Specification, so the copy needs its own DocHeader
            // first.
            var source = new Specification { DocHeader = new DocHeader() };
            source.DocHeader.Comment = "поставка 7";
            var first = source.Items.Add();
            first.Name = "Ноутбук";
            first.TnvedCode = "8471300000";
            first.Netto = 1.25m;
            var second = source.Items.Add();
            // The second line sets only Name; its other values are not checked.
            second.Name = "Мышь";

            var xml = Serializer.Serialize(source);
            var copy = new Specification { DocHeader = new DocHeader() };
            Serializer.Deserialize(copy, xml);

            copy.DocHeader.Comment.Should().Be("поставка 7");
            // Lines are compared in OrderView order, which is the order they were added in.
            var lines = copy.DocHeader.Products.OrderBy(p => p.OrderView).ToList();
            lines.Select(p => p.Name).Should().Equal("Ноутбук", "Мышь");
            lines[0].TnvedCode.Should().Be("8471300000");
            lines[0].Netto.Should().Be(1.25m);
        }

        [TestMethod]
        public void VskladProduct_InvoiceDocumentsText_ReplacesInvoicesAndKeepsOtherDocuments()
        {
            var line = new DALRETRO.Domain.Models.Vsklad.Product { ProductType = VskladProductType.DTProduct };
            // Two graph 44 entries: one with code 03011 that the new text does not mention, and
            // one with code 04021 that the new text also uses.
            line.G44Data.List.Add(new G44Item { DocumentCode = "03011", DocumentNum = "C-1" });
            line.G44Data.List.Add(new G44Item { DocumentCode = "04021", DocumentNum = "OLD" });

            // Entries are separated by unescaped commas and a backslash escapes a comma inside a
            // number, so A\,B is stored as the number A,B. The first entry also carries a date
            // after ОТ.
            line.InvoiceDocumentsText = "04021 INV-1 ОТ 09.02.2026, 04025 A\\,B";

            // The stored graph 44 XML carries the new invoices and the contract that was there.
            var copy = new DALRETRO.Domain.Models.Vsklad.Product { ProductType = VskladProductType.DTProduct, G44 = line.G44 };
            copy.InvoiceDocumentsText.Should().Be("04021 INV-1 ОТ 09.02.2026, 04025 A\\,B");
            // The untouched 03011 entry stays first, the old 04021 entry is gone, and the two new
            // entries follow in text order.
            copy.G44Data.List.Select(i => i.DocumentNum).Should().Equal("C-1", "INV-1", "A,B");
        }

        [TestMethod]
        public void FSReceipt_Clone_KeepsIdentityAndCopiesHeader()
        {
            var source = new FSReceipt { DocHeader = new DocHeader() };
            source.IsHeld = true;
            source.RegNum1 = "55201";
            source.Items.Add().Name = "Ноутбук";
            // Unchanged lets the check below show that Clone keeps the source's state.
            source.State = PersistentState.Unchanged;

            var clone = source.Clone();

            // The clone is the same stored document, but it is not held and its header and lines
            // are separate objects.
            clone.ID.Should().Be(source.ID);
            clone.State.Should().Be(PersistentState.Unchanged);
            // IsHeld is nullable and the clone has it cleared to null, not false.
            clone.IsHeld.Should().BeNull();
            clone.RegNum1.Should().Be("55201");
            clone.DocHeader.Should().NotBeSameAs(source.DocHeader);
            var line = clone.DocHeader.Products.Single();
            line.Name.Should().Be("Ноутбук");
            // The cloned line points at the clone's header, not at the source's.
            line.DocHeader.Should().BeSameAs(clone.DocHeader);
        }

        [TestMethod]
        public void DocHeader_Clone_KeepsAuthorOfLoadedHeader()
        {
            // A header read from the database has its author id but no User object.
            var source = new DocHeader { AuthorId = System.Guid.NewGuid() };

            // The id is carried over even though no User object is set.
            source.Clone().AuthorId.Should().Be(source.AuthorId);
        }

        [TestMethod]
        public void FSExpense_Clone_KeepsRegistrationNumberAndPaymentCode()
        {
            // FormatDt gets a DocHeader of its own, separate from the expense's header.
            var source = new FSExpense { DocHeader = new DocHeader(), FormatDt = new FormatDt { DocHeader = new DocHeader() } };
            source.RegNum1 = "55201";
            source.RegNum3 = "0001234";
            source.PaymentCode = "1010";

            var clone = source.Clone();

            clone.RegNum1.Should().Be("55201");
            clone.RegNum3.Should().Be("0001234");
            clone.PaymentCode.Should().Be("1010");
        }

        [TestMethod]
        public void ProductItems_SetByIndex_ReplacesLineAtThatPosition()
        {
            var header = new DocHeader();
            var items = new ProductItems(header);
            items.Add().Name = "Ноутбук";
            items.Add().Name = "Мышь";

            // Assigning by index replaces the line at shown position 0 and keeps the count at two.
            items[0] = new DALRETRO.Domain.Models.Documents.Product { Name = "Монитор" };

            header.Products.OrderBy(p => p.OrderView).Select(p => p.Name).Should().Equal("Монитор", "Мышь");
        }

        [TestMethod]
        public void ProductItems_IndexOfInsertRemoveAtAndCopy_UseTheShownPositions()
        {
            var header = new DocHeader();
            var items = new ProductItems(header);
            var laptop = items.Add();
            laptop.Name = "Ноутбук";
            var mouse = items.Add();
            mouse.Name = "Мышь";
            // A grouping sum line is hidden and ordered first; the monitor is stored last but shown second.
            header.Products.Add(new DALRETRO.Domain.Models.Documents.Product { IsVirtual = true });
            var monitor = new DALRETRO.Domain.Models.Documents.Product { Name = "Монитор" };
            // Inserts after laptop, giving Ноутбук, Монитор, Мышь.
            items.Insert(laptop, monitor);

            // Indexes count only shown lines in shown order, so the hidden line does not shift
            // them.
            items.IndexOf(monitor).Should().Be(1);
            items[items.IndexOf(mouse)].Should().BeSameAs(mouse);
            items.ToList().Select(p => p.Name).Should().Equal("Ноутбук", "Монитор", "Мышь");

            // Trace: inserting at 1 gives Ноутбук, Клавиатура, Монитор, Мышь; RemoveAt(2) then
            // takes out Монитор.
            items.Insert(1, new DALRETRO.Domain.Models.Documents.Product { Name = "Клавиатура" });
            items.RemoveAt(2);

            items.Select(p => p.Name).Should().Equal("Ноутбук", "Клавиатура", "Мышь");
        }
    }
}
