/*
 * Tests payment calculation for an export specification of ten products with different TNVED
 * codes. It builds the specification, sets transport quantities and units on three items, and
 * passes all items to PaymentsContext.GetPayments together with a fake currency converter and a
 * zero additional-rate selector. The test then checks that there is one non-total row per product
 * and that no row has errors. Finally it checks that the single total row's cost equals the sum of
 * the per-product costs.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PaymentsServices;
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Tests.Domain;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.PaymentsTest
{
    [TestClass]
    public class PaymentsContextTest : BaseDbTest
    {
        [TestMethod]
        public void PaymentsContext_Calc10Test()
        {
            int qtyTranspKG = 10;
            int qtyTranspPiece = 5;
            Specification spec = Context.CreateSpecification("Новый");
            spec.DocHeader.Name = "INIT_DOC";

            spec.GtdRegime = Session.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Export, 40);
            Country country = Session.Catalogs.Country.GetByCode("004");
            Currency currency = Session.Catalogs.Currency.GetByAlpha3Code("EUR");
            List<string> tnvedlist = new List<string> { "7305110001", "0304425000", "0406301000", "0603191000", "2710122509", "3702319800", "4106920000", "6506999010", "8486400001", "9504908009" };
            for (int i = 0; i < tnvedlist.Count; i++)
            {
                // Each product gets its loop index and code, plus the same country, currency and
                // the value 20.
                spec.Items.Add(TestDomainHelper.CreateProduct(i, tnvedlist[i], country, 20, currency));
            }
            // Single throws unless exactly one item has this code, so the codes in tnvedlist must
            // stay unique.
            Product product1 = spec.Items.Single(e => e.TnvedCode == "0406301000");
            product1.QtyTransp = qtyTranspKG;
            product1.Unit = PaymentHelper.GetKG(Session);
            Product product2 = spec.Items.Single(e => e.TnvedCode == "0603191000");
            product2.QtyTransp = qtyTranspKG;
            product2.Unit = PaymentHelper.GetKG(Session);
            Product product3 = spec.Items.Single(e => e.TnvedCode == "6506999010");
            product3.QtyTransp = qtyTranspPiece;
            product3.Unit = PaymentHelper.GetPiece(Session);

            spec.GtdRegime = Context.SessionManager.Catalogs.GtdRegime.FindRegime(GtdDirectionEnum.Export, 40);

            PaymentsContext paymentsContext = new PaymentsContext(Session);
            List<IPaymentProduct> list = spec.Items.Cast<IPaymentProduct>().ToList();
            IRegime regime = spec;
            // Runs before GetPayments, which reads spec.ID at the call.
            PaymentHelper.LocDbSetId(spec);
            decimal rubCurRate = 151.51M;
            decimal eurCurRate = 203.45M;
            var nullAdditionalRate = PaymentHelper.GetFakeRateSelectorZero();
            var converter = PaymentHelper.GetFakeConverter(Session, rubCurRate, eurCurRate);

            // An empty list means no parameter is marked for recalculation as zero.
            var parametersWithValueOfZero = new List<ParameterType>();

            var payments = paymentsContext.GetPayments(
                list,
                regime,
                System.DateTime.Today,
                spec.ID,
                nullAdditionalRate,
                converter,
                transportRateUSD: 12,
                parametersForRecalculationWithValueOfZero: //  параметр передается как ноль, но сравнение будет идти с пошлиной
                parametersWithValueOfZero,
                isFAC: true,
                isZeroCustoms: false);

            // Rows are split by IsTotal, and there must be exactly one non-total row for each of
            // the ten codes.
            List<BaseProductPayments> productPayments = payments.Where(e => !e.IsTotal).ToList();
            Assert.AreEqual(tnvedlist.Count, productPayments.Count);
            decimal sum = 0;
            // The foreach casts each BaseProductPayments to ProductPayments, so a row of another
            // type throws InvalidCastException.
            foreach (ProductPayments paym in productPayments)
            {
                sum += paym.TotalCost;
                if (paym.ErrorList.Count > 0)
                {
                    // The failure message lists every error of the row, one per line.
                    Assert.Fail(string.Join(System.Environment.NewLine, paym.ErrorList));
                }
            }

            // Single also asserts that exactly one total row exists.
            var total = payments.Single(e => e.IsTotal);
            Assert.AreEqual(sum, total.TotalCost);
        }
    }
}
