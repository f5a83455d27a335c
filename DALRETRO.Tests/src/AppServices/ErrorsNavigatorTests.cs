/*
 * Exercises ErrorsNavigator, which takes a product collection through SetProducts and lists each
 * failed check as a (Product, ParameterType) warning. It also keeps WarningsCount and sets each
 * product's IsWarning. The default checks cover the TNVED code, the transport quantity and netto
 * against brutto. AllowDopCode and AllowCSExpense switch on further checks, and setting either
 * flag recounts at once. The navigator follows edits to products and to the collection, and
 * BeginUpdate/EndUpdate hold back the recount and its notification until the batch ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AwesomeAssertions;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ErrorsNavigator = DALRETRO.AppServices.ErrorsNavigator.ErrorsNavigator;

namespace DALRETRO.Tests.AppServicesCore
{
    /// <summary>
    /// Правила предупреждений по товарам документа и их пересчёт при правке товаров.
    /// </summary>
    [TestClass]
    public class ErrorsNavigatorTests
    {
        /// <summary>
        /// Initializes the user-field type once for the class, before any Product is built. The
        /// IsInitialized guard skips this when another test class has already done it.
        /// </summary>
        [ClassInitialize]
        public static void Init(TestContext context)
        {
            if (!UserFieldsHelper.IsInitialized)
                UserFieldsHelper.InitType(null);
        }

        /// <summary>
        /// One document date shared by every GoodProduct, although each GoodProduct gets its own
        /// DocHeader, so a test can move one row's date alone. GoodProduct sets netto 5 under
        /// brutto 6 and transport quantity 1. Raising netto to 7 or dropping the quantity to 0
        /// therefore trips exactly one check.
        /// </summary>
        private static readonly DateTime Date = new DateTime(2024, 5, 1);

        /// <summary>
        /// Товар без замечаний по проверкам, включённым по умолчанию
        /// </summary>
        private static Product GoodProduct(TnvedTree tree = null) => new Product
        {
            DocHeader = new DocHeader { EventDate = Date },
            ProductType = ProductType.SimpleProduct,
            TnvedCode = "8471300000",
            TnvedTree = tree ?? new TnvedTree { Code = "8471300000" },
            QtyTransp = 1,
            Netto = 5,
            Brutto = 6
        };

        /// <summary>
        /// Takes the warnings of one product in order. Comparing the result with Equal therefore
        /// also proves that the product has no second warning.
        /// </summary>
        private static List<ParameterType> Warned(ErrorsNavigator navigator, Product product) =>
            navigator.Warnings.Where(w => w.Product == product).Select(w => w.ParameterType).ToList();

        [TestMethod]
        public void DefaultChecks_FlagTnvedQuantityAndWeight()
        {
            var good = GoodProduct();
            var noCode = GoodProduct();
            noCode.TnvedCode = null;
            var unknownCode = GoodProduct();
            // A code kept but without a tree entry is reported under the same ParameterType as a
            // missing code.
            unknownCode.TnvedTree = null;
            var noQty = GoodProduct();
            noQty.QtyTransp = 0;
            var heavyNetto = GoodProduct();
            heavyNetto.Netto = 7;
            var navigator = new ErrorsNavigator();

            navigator.SetProducts(new ObservableCollection<Product> { good, noCode, unknownCode, noQty, heavyNetto });

            Warned(navigator, good).Should().BeEmpty();
            Warned(navigator, noCode).Should().Equal(ParameterType.TnvedCode);
            Warned(navigator, unknownCode).Should().Equal(ParameterType.TnvedCode);
            Warned(navigator, noQty).Should().Equal(ParameterType.QtyTransp);
            Warned(navigator, heavyNetto).Should().Equal(ParameterType.Netto);
            // Four faulty rows with one warning each give four; the good row adds none.
            navigator.WarningsCount.Should().Be(4);
            new[] { good, noCode, unknownCode, noQty, heavyNetto }.Select(p => p.IsWarning).Should().Equal(false, true, true, true, true);
        }

        [TestMethod]
        public void DopCode_IsRequiredOnlyWhenTheCodeHasDopCodesValidOnTheDocumentDate()
        {
            // One dop code whose validity range contains the shared document date. The later row's
            // date falls past the code's stop date.
            var tree = new TnvedTree
            {
                Code = "8471300000",
                DopCodes = new List<TnvedDopCode> { new TnvedDopCode { ParentCode = "8471300000", StartDate = new DateTime(2023, 1, 1), StopDate = new DateTime(2024, 12, 31) } }
            };
            var current = GoodProduct(tree);
            var later = GoodProduct(tree);
            later.DocHeader.EventDate = new DateTime(2025, 2, 1);
            var navigator = new ErrorsNavigator();
            navigator.SetProducts(new ObservableCollection<Product> { current, later });

            // The dop-code check is off by default, so the tree's dop code causes no warning yet.
            navigator.WarningsCount.Should().Be(0);

            // Setting the flag alone triggers the recount; SetProducts is not called again.
            navigator.AllowDopCode = true;

            Warned(navigator, current).Should().Equal(ParameterType.DopCode);
            Warned(navigator, later).Should().BeEmpty();
        }

        [TestMethod]
        public void CSExpense_ChecksTheRestAfterWriteOff()
        {
            var negative = GoodProduct();
            negative.QtyAfterWriteOff = -1;
            var nettoWithoutQty = GoodProduct();
            nettoWithoutQty.QtyAfterWriteOff = 0;
            nettoWithoutQty.NettoAfterWriteOff = 1.5m;
            // The flag is set in the initializer, before SetProducts, so the first count already
            // includes the write-off checks. A negative remaining quantity is flagged on the
            // quantity. Netto left over with zero quantity is flagged on the netto.
            var navigator = new ErrorsNavigator { AllowCSExpense = true };

            navigator.SetProducts(new ObservableCollection<Product> { negative, nettoWithoutQty });

            Warned(navigator, negative).Should().Equal(ParameterType.QtyAfterWriteOff);
            Warned(navigator, nettoWithoutQty).Should().Equal(ParameterType.NettoAfterWriteOff);
        }

        [TestMethod]
        public void Edits_RecountWarnings_AndAnUpdateRecountsOnceAtTheEnd()
        {
            var product = GoodProduct();
            product.State = PersistentState.Unchanged;
            var products = new ObservableCollection<Product> { product };
            var navigator = new ErrorsNavigator();
            navigator.SetProducts(products);
            var counts = new List<int>();
            // Records the value each time WarningsCount is announced, so the test can check how
            // many notifications a group of edits raises.
            navigator.PropertyChanged += (s, e) => { if (e.PropertyName == "WarningsCount") counts.Add(navigator.WarningsCount); };

            product.TnvedCode = "";
            // A virtual row without a code adds no warning, as the count of one right after it
            // shows.
            products.Add(new Product { DocHeader = product.DocHeader, ProductType = ProductType.SimpleProduct, IsVirtual = true });

            navigator.WarningsCount.Should().Be(1);
            product.IsWarning.Should().BeTrue();
            // The warning mark is for display; only the code edit made the row Modified.
            product.State.Should().Be(PersistentState.Modified);

            counts.Clear();
            // Between BeginUpdate and EndUpdate no WarningsCount notification is raised; EndUpdate
            // recounts once and announces the final value. The edited product is clean again, so
            // the whole count after the batch comes from the added row.
            navigator.BeginUpdate();
            product.TnvedCode = "8471300000";
            products.Add(new Product { DocHeader = product.DocHeader });
            counts.Should().BeEmpty();
            navigator.EndUpdate();

            // The added row has no code and no netto.
            counts.Should().Equal(2);
            product.IsWarning.Should().BeFalse();
        }

        [TestMethod]
        public void WarningMark_DoesNotMakeAnUnchangedRowModified()
        {
            var product = GoodProduct();
            product.TnvedCode = null;
            product.State = PersistentState.Unchanged;

            // State is set to Unchanged before the navigator runs, so this shows that marking
            // IsWarning leaves the persistence state alone.
            new ErrorsNavigator().SetProducts(new ObservableCollection<Product> { product });

            product.IsWarning.Should().BeTrue();
            product.State.Should().Be(PersistentState.Unchanged);
        }
    }
}
