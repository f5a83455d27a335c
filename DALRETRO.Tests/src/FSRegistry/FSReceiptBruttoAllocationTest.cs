/*
 * Checks how PurchaseInvoiceDistributor spreads a parent row's Brutto over its child invoice rows
 * in proportion to QtyTransp, rounded to six decimals. Each test builds a fresh ProductItems. It
 * adds parent rows with a new KeyId and child rows whose ParentKeyId points at them, runs
 * Allocate, and compares the children's values with the parent's. The class initializer runs
 * first, so UserFieldsHelper already reports itself initialized when any ProductItems is created.
 * The cases cover rounding remainders, a null Brutto, zero quantities, several parents and a netto
 * pass before a brutto pass.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.FSRegistry
{
    /// <summary>
    /// Распределение брутто по иерархии ДТ: сумма по дочерним строкам
    /// должна точно совпадать со значением родительской строки.
    /// </summary>
    [TestClass]
    public class FSReceiptBruttoAllocationTest : BaseTest
    {
        /// <summary>
        /// Инициализирует UserFieldsHelper пустым набором полей, если он еще не инициализирован.
        /// </summary>
        [ClassInitialize]
        public static void InitUserFields(TestContext context)
        {
            // An already initialized helper is left alone, so field data set up elsewhere in the
            // same test run is not replaced by the empty set.
            if (UserFieldsHelper.IsInitialized)
                return;

            // The private static fields are written by reflection: the field type becomes object
            // and the field list an empty array, which leaves no user fields at all.
            Type helperType = typeof(UserFieldsHelper);
            helperType.GetField("userFieldsType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(object));
            helperType.GetField("fields", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new FieldInfo[0]);
            // The flag is written last, after both fields hold values, so IsInitialized never
            // reports true while fields is still unset.
            helperType.GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        private static ProductItems CreateItems()
        {
            return new ProductItems(new DocHeader(), true);
        }

        /// <summary>
        /// The parent row has a fresh KeyId and no ParentKeyId. Brutto is nullable so that a parent
        /// without a weight can be tested.
        /// </summary>
        private static Product AddDtProduct(ProductItems items, decimal? brutto, decimal qty)
        {
            Product product = items.Add();
            product.ProductType = ProductType.SimpleProduct; // Временная ДТ.
            product.KeyId = Guid.NewGuid();
            product.Brutto = brutto;
            product.QtyTransp = qty;
            return product;
        }

        /// <summary>
        /// The child is tied to its parent only through a ParentKeyId equal to the parent's KeyId.
        /// Its Brutto is left unset, so any value seen after allocation was written by the
        /// distributor.
        /// </summary>
        private static Product AddInvoiceProduct(ProductItems items, Product parent, decimal qty)
        {
            Product product = items.Add();
            product.ProductType = ProductType.InvoiceProduct; // Инвойс по приобретению.
            product.KeyId = Guid.NewGuid();
            product.ParentKeyId = parent.KeyId;
            product.QtyTransp = qty;
            return product;
        }

        private static void AllocateBrutto(ProductItems items)
        {
            PurchaseInvoiceDistributor distributor = new PurchaseInvoiceDistributor(items);
            // Brutto is the value to spread, QtyTransp is the weighting base, and 6 is the number
            // of decimal places every expected value below is written with.
            distributor.Allocate(ParameterType.Brutto, ParameterType.QtyTransp, 6);
        }

        [TestMethod]
        public void Allocate_SingleInvoiceProduct_TakesWholeBrutto()
        {
            // Один инвойс по этой ДТ-строке — ему достается все брутто без потерь.
            ProductItems items = CreateItems();
            // The child's quantity of 600 equals the parent's, so its share is 600/600 of
            // 1234.567891, which already has six decimals and must come back unchanged.
            Product dt = AddDtProduct(items, 1234.567891m, 600m);
            Product invoice = AddInvoiceProduct(items, dt, 600m);

            AllocateBrutto(items);

            Assert.AreEqual(1234.567891m, invoice.Brutto);
        }

        [TestMethod]
        public void Allocate_ProportionalToQuantity()
        {
            ProductItems items = CreateItems();
            Product dt = AddDtProduct(items, 1000m, 100m);
            Product invoice1 = AddInvoiceProduct(items, dt, 25m);
            Product invoice2 = AddInvoiceProduct(items, dt, 75m);

            AllocateBrutto(items);

            // The shares are 1000 * 25 / 100 = 250 and 1000 * 75 / 100 = 750, with no rounding
            // remainder.
            Assert.AreEqual(250m, invoice1.Brutto);
            Assert.AreEqual(750m, invoice2.Brutto);
            Assert.AreEqual(dt.Brutto, invoice1.Brutto + invoice2.Brutto);
        }

        [TestMethod]
        public void Allocate_RoundingDelta_SumStillMatchesDtBruttoExactly()
        {
            // 1000/3 = 333,333... — при округлении до 6 знаков дельту получает первая строка,
            // чтобы сумма по ДТ сошлась точно.
            ProductItems items = CreateItems();
            Product dt = AddDtProduct(items, 1000m, 3m);
            Product invoice1 = AddInvoiceProduct(items, dt, 1m);
            Product invoice2 = AddInvoiceProduct(items, dt, 1m);
            Product invoice3 = AddInvoiceProduct(items, dt, 1m);

            AllocateBrutto(items);

            decimal sum = invoice1.Brutto.GetValueOrDefault()
                          + invoice2.Brutto.GetValueOrDefault()
                          + invoice3.Brutto.GetValueOrDefault();

            Assert.AreEqual(1000m, sum, "сумма брутто дочерних строк должна точно совпадать с г.35");
            // Each share rounds to 333.333333, and three of them sum to 999.999999. The missing
            // 0.000001 goes to the first child, which gives 333.333334.
            Assert.AreEqual(333.333334m, invoice1.Brutto);
            Assert.AreEqual(333.333333m, invoice2.Brutto);
            Assert.AreEqual(333.333333m, invoice3.Brutto);
        }

        [TestMethod]
        public void Allocate_UsesSixDecimalDigits_LikeNetto()
        {
            ProductItems items = CreateItems();
            Product dt = AddDtProduct(items, 10m, 3m);
            Product invoice1 = AddInvoiceProduct(items, dt, 1m);
            Product invoice2 = AddInvoiceProduct(items, dt, 2m);

            AllocateBrutto(items);

            // The shares are 10 * 1 / 3 = 3.333333 and 10 * 2 / 3 = 6.666667 after rounding. They
            // already sum to exactly 10, so no correction is needed here.
            Assert.AreEqual(6.666667m, invoice2.Brutto, "брутто должно округляться до 6 знаков");
            Assert.AreEqual(10m, invoice1.Brutto.GetValueOrDefault() + invoice2.Brutto.GetValueOrDefault());
        }

        [TestMethod]
        public void Allocate_NullDtBrutto_DoesNotThrow()
        {
            ProductItems items = CreateItems();
            Product dt = AddDtProduct(items, null, 100m);
            Product invoice1 = AddInvoiceProduct(items, dt, 40m);
            Product invoice2 = AddInvoiceProduct(items, dt, 60m);

            AllocateBrutto(items);

            // GetValueOrDefault lets the test pass whether the children stay null or get zero. It
            // requires only that no exception is thrown and no weight appears from nowhere.
            Assert.AreEqual(0m, invoice1.Brutto.GetValueOrDefault());
            Assert.AreEqual(0m, invoice2.Brutto.GetValueOrDefault());
        }

        [TestMethod]
        public void Allocate_ZeroQuantity_DoesNotDivideByZero()
        {
            ProductItems items = CreateItems();
            Product dt = AddDtProduct(items, 500m, 0m);
            Product invoice1 = AddInvoiceProduct(items, dt, 0m);
            Product invoice2 = AddInvoiceProduct(items, dt, 0m);

            AllocateBrutto(items);

            // Only the total is asserted, so any split of 500 among the zero-quantity children
            // passes, as long as Allocate does not divide by the zero total.
            Assert.AreEqual(500m, invoice1.Brutto.GetValueOrDefault() + invoice2.Brutto.GetValueOrDefault());
        }

        [TestMethod]
        public void Allocate_MultipleDtGoods_EachSumsToItsOwnBrutto()
        {
            // Каждая ДТ-строка распределяется только между своими дочерними строками.
            ProductItems items = CreateItems();
            Product dt1 = AddDtProduct(items, 300m, 3m);
            Product invoice1 = AddInvoiceProduct(items, dt1, 1m);
            Product invoice2 = AddInvoiceProduct(items, dt1, 2m);

            Product dt2 = AddDtProduct(items, 700m, 7m);
            Product invoice3 = AddInvoiceProduct(items, dt2, 3m);
            Product invoice4 = AddInvoiceProduct(items, dt2, 4m);

            AllocateBrutto(items);

            Assert.AreEqual(300m, invoice1.Brutto.GetValueOrDefault() + invoice2.Brutto.GetValueOrDefault());
            Assert.AreEqual(700m, invoice3.Brutto.GetValueOrDefault() + invoice4.Brutto.GetValueOrDefault());
            // 300 split 1:2 gives 100 and 200, and 700 split 3:4 gives 300 and 400. Mixing the
            // children of the two parents would break these exact values.
            Assert.AreEqual(100m, invoice1.Brutto);
            Assert.AreEqual(200m, invoice2.Brutto);
            Assert.AreEqual(300m, invoice3.Brutto);
            Assert.AreEqual(400m, invoice4.Brutto);
        }

        [TestMethod]
        public void Allocate_BruttoDoesNotAffectNetto()
        {
            // Распределение брутто не должно затирать нетто.
            ProductItems items = CreateItems();
            Product dt = AddDtProduct(items, 1000m, 100m);
            dt.Netto = 800m;
            Product invoice1 = AddInvoiceProduct(items, dt, 25m);
            Product invoice2 = AddInvoiceProduct(items, dt, 75m);

            // One distributor instance runs both passes, netto first, so a brutto pass that wrote
            // to the wrong field would show up in the netto asserts.
            PurchaseInvoiceDistributor distributor = new PurchaseInvoiceDistributor(items);
            distributor.Allocate(ParameterType.Netto, ParameterType.QtyTransp, 6);
            distributor.Allocate(ParameterType.Brutto, ParameterType.QtyTransp, 6);

            // Netto 800 split 25:75 gives 200 and 600, and brutto 1000 gives 250 and 750.
            Assert.AreEqual(200m, invoice1.Netto);
            Assert.AreEqual(600m, invoice2.Netto);
            Assert.AreEqual(250m, invoice1.Brutto);
            Assert.AreEqual(750m, invoice2.Brutto);
        }
    }
}
