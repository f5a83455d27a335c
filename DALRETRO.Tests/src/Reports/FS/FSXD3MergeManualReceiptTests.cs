/*
 * Tests three non-public static merge methods on DALRETRO.AppServices.Context, which copy header
 * and payment data from a source receipt or expense into a target document. The methods are
 * reached by reflection. Before any test runs, ClassInitialize writes UserFieldsHelper's private
 * static fields so it describes EmptyUserFields and reports itself initialized. Each test builds
 * its documents with CreateFSReceipt or CreateFSExpense, which link each document to its own
 * DocHeader. It fills target and source items, merges with skipNonEmptyValues set to true, and
 * then checks the returned flag and the target's fields.
 */
using System;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.FS
{
    [TestClass]
    public class FSXD3MergeManualReceiptTests
    {
        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Returns before any reflection when the helper already reports itself initialized, so
            // state set earlier in the same test run is left as it is.
            if (DALRETRO.Domain.UserField.UserFieldsHelper.IsInitialized)
                return;

            // Points the private userFieldsType at EmptyUserFields, a class that declares no
            // members.
            var field = typeof(DALRETRO.Domain.UserField.UserFieldsHelper).GetField("userFieldsType", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            field.SetValue(null, typeof(EmptyUserFields));

            var fieldsProperty = typeof(DALRETRO.Domain.UserField.UserFieldsHelper).GetField("fields", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            // Stores the public instance fields of EmptyUserFields, which is an empty array
            // because the class declares none.
            fieldsProperty.SetValue(null, typeof(EmptyUserFields).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public));

            // isInitialized is written last, after the type and the fields, so IsInitialized only
            // turns true once both are in place.
            var initField = typeof(DALRETRO.Domain.UserField.UserFieldsHelper).GetField("isInitialized", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            initField.SetValue(null, true);
        }

        /// <summary>
        /// The target item holds only a DT number, a goods number and an identifier. The source has
        /// a SimpleProduct carrying the sums and an InvoiceProduct child with the same goods number
        /// and identifier. The assertions expect one target product to end up with the source
        /// header's Contractor and FSProcedure, the parent's four sums, and the child's invoice
        /// cost and G44 names.
        /// </summary>
        [TestMethod]
        public void MergeFSReceiptWithDt_ShouldFillBalanceReceiptProductByProductDtNumber()
        {
            var target = CreateFSReceipt(0);
            var targetProduct = target.Items.Add();
            // The three slash-separated parts line up with the source's RegNum1, its event date
            // and its RegNum3, which are set below.
            targetProduct.FSNumDT = "12345/010126/0000001";
            targetProduct.FSGoodyNum = 1;
            targetProduct.FSIdentifier = "VIN-1";
            targetProduct.QtyTransp = 1;

            var source = CreateFSReceipt(1);
            source.RegNum1 = "12345";
            source.DocHeader.EventDate = new DateTime(2026, 1, 1);
            source.RegNum3 = "0000001";
            source.Contractor = "Sender";
            source.FSProcedure = 3;

            var procedureProduct = source.Items.Add();
            procedureProduct.ProductType = ProductType.SimpleProduct;
            procedureProduct.KeyId = Guid.NewGuid();
            procedureProduct.FSGoodyNum = 1;
            procedureProduct.Sbor = 10m;
            procedureProduct.DutySum = 20m;
            procedureProduct.AntidempingSum = 30m;
            procedureProduct.NDSSum = 40m;

            var paymentProduct = source.Items.Add();
            paymentProduct.ProductType = ProductType.InvoiceProduct;
            // Links this payment row to the procedure product through its KeyId. The assertions
            // expect values from both rows to land on one target product.
            paymentProduct.ParentKeyId = procedureProduct.KeyId;
            paymentProduct.FSGoodyNum = 1;
            paymentProduct.FSIdentifier = "VIN-1";
            paymentProduct.InvoiceCost = 1234.56m;
            paymentProduct.G44ContractName = "CONTRACT-1";
            paymentProduct.G44InvoiceName = "INVOICE-1";

            // Every merged field on the target product starts empty, so with skipNonEmptyValues
            // set to true all of them are expected to be filled and the result to be true.
            var result = InvokeMergeFSReceiptWithDt(target, source, skipNonEmptyValues: true);

            Assert.IsTrue(result);
            Assert.AreEqual("Sender", targetProduct.Contractor);
            Assert.AreEqual((byte?)3, targetProduct.FSProcedure);
            Assert.AreEqual((decimal?)1234.56m, targetProduct.InvoiceCost);
            Assert.AreEqual((decimal?)10m, targetProduct.Sbor);
            Assert.AreEqual((decimal?)20m, targetProduct.DutySum);
            Assert.AreEqual((decimal?)30m, targetProduct.AntidempingSum);
            Assert.AreEqual((decimal?)40m, targetProduct.NDSSum);
            Assert.AreEqual("CONTRACT-1", targetProduct.G44ContractName);
            Assert.AreEqual("INVOICE-1", targetProduct.G44InvoiceName);
        }

        /// <summary>
        /// The source expense's FormatDt holds two payment rows. Only the row whose VinCode equals
        /// the product's VIN is expected to supply Procedure and the sums.
        /// </summary>
        [TestMethod]
        public void MergeFSReceiptExpenseWithDt_ShouldFillBalanceReceiptExpenseProductPayments()
        {
            var eventDate = new DateTime(2026, 2, 2);
            var target = CreateFSReceipt();
            var targetProduct = target.Items.Add();
            targetProduct.FSNumDT = "54321/010126/0000002";
            targetProduct.FSGoodyNum = 2;
            targetProduct.FSIdentifier = "VIN-2";
            targetProduct.QtyWriteOff = 1.0m;
            // Set to the same date as the source expense's event date.
            targetProduct.FSDateWriteOff = eventDate;

            var source = CreateFSExpense();
            source.DocHeader.EventDate = eventDate;

            var sourceProduct = source.Items.Add();
            sourceProduct.FSNumDT = "54321/010126/0000002";
            sourceProduct.FSGoodyNum = 2;
            sourceProduct.FSIdentifier = "VIN-2";
            sourceProduct.VinCode = "VIN-2";
            sourceProduct.QtyWriteOff = 1.0m;

            // This row is added first, so a merge that simply took the first FormatDt row would
            // copy Sbor 99 and fail the assertion that expects 11.
            var nonMatchingPayment = source.FormatDt.Items.Add();
            nonMatchingPayment.ProductType = ProductType.InvoiceProduct;
            nonMatchingPayment.VinCode = "OTHER";
            nonMatchingPayment.Procedure = "000000";
            nonMatchingPayment.Sbor = 99.0m;

            var matchingPayment = source.FormatDt.Items.Add();
            matchingPayment.ProductType = ProductType.InvoiceProduct;
            matchingPayment.VinCode = "VIN-2";
            matchingPayment.Procedure = "407800";
            matchingPayment.Sbor = 11.0m;
            matchingPayment.DutySum = 22.0m;
            matchingPayment.AntidempingSum = 33.0m;
            matchingPayment.NDSSum = 44.0m;

            var result = InvokeMergeFSReceiptExpenseWithDt(target, source, skipNonEmptyValues: true);

            Assert.IsTrue(result);
            Assert.AreEqual("407800", targetProduct.Procedure);
            Assert.AreEqual((decimal?)11.0m, targetProduct.Sbor);
            Assert.AreEqual((decimal?)22.0m, targetProduct.DutySum);
            Assert.AreEqual((decimal?)33.0m, targetProduct.AntidempingSum);
            Assert.AreEqual((decimal?)44.0m, targetProduct.NDSSum);
        }

        /// <summary>
        /// The target row has ProductType.None and zero sums, and the source row has the same
        /// OrderNum and VinCode. The assertions expect zero to count as empty under
        /// skipNonEmptyValues, the None row to be filled, and PaymentCode to be copied at document
        /// level.
        /// </summary>
        [TestMethod]
        public void MergeFSExpenseWithDt_ShouldFillLegacyFormatDtProductWithNoneProductType()
        {
            var target = CreateFSExpense();

            var targetProduct = target.FormatDt.Items.Add();
            targetProduct.ProductType = ProductType.None;
            targetProduct.OrderNum = 1;
            targetProduct.VinCode = "VIN-3";
            targetProduct.Sbor = 0.0m;
            targetProduct.DutySum = 0.0m;
            targetProduct.AntidempingSum = 0.0m;
            targetProduct.NDSSum = 0.0m;

            var source = CreateFSExpense();
            // A document-level value; it is checked on the target document, not on an item.
            source.PaymentCode = "ВУ";

            var sourceProduct = source.FormatDt.Items.Add();
            sourceProduct.ProductType = ProductType.InvoiceProduct;
            sourceProduct.OrderNum = 1;
            sourceProduct.VinCode = "VIN-3";
            sourceProduct.Procedure = "407800";
            sourceProduct.Sbor = 15.0m;
            sourceProduct.DutySum = 25.0m;
            sourceProduct.AntidempingSum = 35.0m;
            sourceProduct.NDSSum = 45.0m;

            var result = InvokeMergeFSExpenseWithDt(target, source, skipNonEmptyValues: true);

            Assert.IsTrue(result);
            Assert.AreEqual("ВУ", target.PaymentCode);
            Assert.AreEqual("407800", targetProduct.Procedure);
            Assert.AreEqual((decimal?)15.0m, targetProduct.Sbor);
            Assert.AreEqual((decimal?)25.0m, targetProduct.DutySum);
            Assert.AreEqual((decimal?)35.0m, targetProduct.AntidempingSum);
            Assert.AreEqual((decimal?)45.0m, targetProduct.NDSSum);
        }

        /// <summary>
        /// Same shape as the case above, but the target sums are non-zero. With skipNonEmptyValues
        /// set to true they must stay as they are, and the merge is expected to return false rather
        /// than the true seen in the other cases.
        /// </summary>
        [TestMethod]
        public void MergeFSExpenseWithDt_ShouldKeepNonZeroPaymentsWhenSkipNonEmptyValues()
        {
            var target = CreateFSExpense();
            var targetProduct = target.FormatDt.Items.Add();
            targetProduct.ProductType = ProductType.InvoiceProduct;
            targetProduct.OrderNum = 1;
            targetProduct.VinCode = "VIN-4";
            targetProduct.Sbor = 15.0m;
            targetProduct.DutySum = 25.0m;
            targetProduct.AntidempingSum = 35.0m;
            targetProduct.NDSSum = 45.0m;

            var source = CreateFSExpense();
            var sourceProduct = source.FormatDt.Items.Add();
            sourceProduct.ProductType = ProductType.InvoiceProduct;
            sourceProduct.OrderNum = 1;
            sourceProduct.VinCode = "VIN-4";
            sourceProduct.Sbor = 100.0m;
            sourceProduct.DutySum = 200.0m;
            sourceProduct.AntidempingSum = 300.0m;
            sourceProduct.NDSSum = 400.0m;

            var result = InvokeMergeFSExpenseWithDt(target, source, skipNonEmptyValues: true);

            Assert.IsFalse(result);
            Assert.AreEqual((decimal?)15.0m, targetProduct.Sbor);
            Assert.AreEqual((decimal?)25.0m, targetProduct.DutySum);
            Assert.AreEqual((decimal?)35.0m, targetProduct.AntidempingSum);
            Assert.AreEqual((decimal?)45.0m, targetProduct.NDSSum);
        }

        /// <summary>
        /// Adds the new receipt to its own header's FSReceipts so the DocHeader link and the
        /// collection agree. receiptType stays null unless given; the first case passes 0 for the
        /// target and 1 for the source.
        /// </summary>
        private static FSReceipt CreateFSReceipt(int? receiptType = null)
        {
            var result = new FSReceipt
            {
                DocHeader = new DocHeader(),
                ReceiptType = receiptType
            };
            result.DocHeader.FSReceipts.Add(result);
            return result;
        }

        /// <summary>
        /// The expense and its FormatDt each get a separate DocHeader, and each is registered in
        /// that header's matching collection.
        /// </summary>
        private static FSExpense CreateFSExpense()
        {
            var result = new FSExpense
            {
                DocHeader = new DocHeader(),
                FormatDt = new FormatDt
                {
                    DocHeader = new DocHeader()
                }
            };
            result.DocHeader.FSExpenses.Add(result);
            result.FormatDt.DocHeader.FormatDTs.Add(result.FormatDt);
            return result;
        }

        private static bool InvokeMergeFSReceiptWithDt(FSReceipt target, FSReceipt source, bool skipNonEmptyValues)
        {
            return InvokePrivateMerge("MergeFSReceiptWithDt", target, source, skipNonEmptyValues);
        }

        private static bool InvokeMergeFSExpenseWithDt(FSExpense target, FSExpense source, bool skipNonEmptyValues)
        {
            return InvokePrivateMerge("MergeFSExpenseWithDt", target, source, skipNonEmptyValues);
        }

        private static bool InvokeMergeFSReceiptExpenseWithDt(FSReceipt target, FSExpense source, bool skipNonEmptyValues)
        {
            return InvokePrivateMerge("MergeFSReceiptExpenseWithDt", target, source, skipNonEmptyValues);
        }

        /// <summary>
        /// Looks the method up by name among Context's non-public statics and throws
        /// MissingMethodException when it is absent, instead of failing later on a null. Arguments
        /// are passed in the order target, source, flag, and the result is unboxed to bool. An
        /// exception raised inside the merge arrives wrapped in TargetInvocationException.
        /// </summary>
        private static bool InvokePrivateMerge(string methodName, object target, object source, bool skipNonEmptyValues)
        {
            var method = typeof(DALRETRO.AppServices.Context).GetMethod(methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            if (method == null)
                throw new MissingMethodException(typeof(DALRETRO.AppServices.Context).FullName, methodName);

            return (bool)method.Invoke(null, new object[] { target, source, skipNonEmptyValues });
        }

        /// <summary>
        /// Declares no members, so the helper ends up describing zero user fields.
        /// </summary>
        public class EmptyUserFields
        {
        }
    }
}
