/*
 * Checks that every selectable merge parameter, apart from the document-level ones, is handled by
 * the product merge in `Context`. First, `UserFieldsHelper` is primed through reflection with an
 * empty field set so that products can be built without real configuration. Then each parameter
 * gets a fresh empty target product and a filled source product, and the private static
 * `MergeSelectedCSReceiptProductFields` is invoked with a list holding only that parameter. Any
 * parameter for which the call returns false is collected, and the test asserts that this
 * collection is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.AppServices;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.XD3
{
    [TestClass]
    public class CSReceiptMergeParametersTests
    {
        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Leaves an already initialized helper untouched, so setup done elsewhere in the test
            // run is not replaced.
            if (UserFieldsHelper.IsInitialized) { return; }
            // Private static fields are addressed by name. If one is renamed, `GetField` returns
            // null and `SetValue` throws a `NullReferenceException`.
            typeof(UserFieldsHelper).GetField("userFieldsType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields));
            typeof(UserFieldsHelper).GetField("fields", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields).GetFields(BindingFlags.Public | BindingFlags.Instance));
            typeof(UserFieldsHelper).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        /// <summary>
        /// Has no public instance fields, so the helper's field list becomes an empty array.
        /// </summary>
        public class EmptyUserFields { }

        /// <summary>
        /// Parameters in this set are excluded from the product-level check.
        /// </summary>
        private static readonly HashSet<MergeParameterType> DocumentLevelParameters = new HashSet<MergeParameterType>
        {
            MergeParameterType.Consignor,
            MergeParameterType.Currency
        };

        [TestMethod]
        [TestCategory("Xd3Import")]
        public void EveryMergeParameter_IsHandledByProductMerge()
        {
            // Защита от расхождений: добавьте поле в MergeParameterType и не
            // добавьте его ветку в Context.MergeSelectedCSReceiptProductFields -
            // тест упадет, и поле не пропадет из переноса молча.
            var unhandled = Enum.GetValues(typeof(DALRETRO.Domain.Enum.MergeParameterType))
                .Cast<DALRETRO.Domain.Enum.MergeParameterType>()
                .Where(parameter => !DocumentLevelParameters.Contains(parameter))
                .Where(parameter => !MergeSelectedFields(CreateProduct(), CreateFilledProduct(), parameter))
                .ToList();

            Assert.AreEqual(0, unhandled.Count, "Эти поля можно выбрать в объединении, но перенос их не обрабатывает: " + string.Join(", ", unhandled) + ". Добавьте ветку в Context.MergeSelectedCSReceiptProductFields.");
        }

        /// <summary>
        /// Gives the source a non-default value in each field it sets, so that a parameter whose
        /// branch exists has something to copy into the empty target.
        /// </summary>
        private static Product CreateFilledProduct()
        {
            Product product = CreateProduct();
            product.TnvedCode = "1234567890";
            product.Brand = "МАРКА";
            product.QtyTranspUnitId = Guid.NewGuid();
            product.PackingViewId = Guid.NewGuid();
            product.Manufacturer = "ЗАВОД";
            product.G40NumDT = "12345/010126/0000001";
            product.OriginCountryId = Guid.NewGuid();
            product.RegNoOIS = "ОИС-1";
            product.MnrAstana = "МНР-1";
            product.G44ContractName = "ДОГОВОР";
            product.G44ContractDate = new DateTime(2026, 1, 1);
            product.G44InvoiceName = "ИНВОЙС";
            product.G44InvoiceDate = new DateTime(2026, 1, 2);
            return product;
        }

        private static Product CreateProduct()
        {
            // Each call builds its own receipt, linked both ways with a new header, so target and
            // source never share a document.
            CSReceipt document = new CSReceipt { DocHeader = new DocHeader() };
            document.DocHeader.CSReceipts.Add(document);
            return document.Items.Add();
        }

        private static bool MergeSelectedFields(Product target, Product source, DALRETRO.Domain.Enum.MergeParameterType parameter)
        {
            // A missing or renamed method fails through the assert with a readable message instead
            // of a null reference.
            MethodInfo method = typeof(Context).GetMethod("MergeSelectedCSReceiptProductFields", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.IsNotNull(method, "Не найден перенос выбранных полей");
            var parameters = new List<DALRETRO.Domain.Enum.MergeParameterType> { parameter };
            // Passing a single-element list makes the returned flag reflect this parameter alone.
            // The boolean result of `Invoke` is unboxed.
            return (bool)method.Invoke(null, new object[] { target, source, parameters, false });
        }
    }
}
