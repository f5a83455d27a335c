using System.Collections.Generic;
using System.Linq;
using AwesomeAssertions;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Tests.Grouping;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.STZ
{
    /// <summary>
    /// Распределение итога по строкам пропорционально количеству.
    /// </summary>
    [TestClass]
    public class PurchaseInvoiceDistributorTest
    {
        [ClassInitialize]
        public static void Init(TestContext context)
        {
            EmptyUserFields.Initialize();
        }

        [TestMethod]
        public void Allocate_ByQuantity_KeepsTotalAndPutsRoundingRemainderOnLastRow()
        {
            var products = new List<Product>
            {
                new Product { QtyTransp = 1, CustomsCost = 100m, Netto = 1m },
                new Product { QtyTransp = 1 },
                new Product { QtyTransp = 2 },
                new Product { QtyTransp = 0, Netto = 0m },
            };

            var distributor = new PurchaseInvoiceDistributor(products);
            distributor.AllocateCustomsCost();
            distributor.Allocate(ParameterType.Netto, ParameterType.QtyTransp, 2);

            products.Select(p => p.CustomsCost).Should().Equal(25m, 25m, 50m, 0m);
            // 1 / 4 = 0.25 на единицу: 0.25, 0.25 и остаток 0.5 последней строке с количеством
            products.Select(p => p.Netto).Should().Equal(0.25m, 0.25m, 0.5m, 0m);

            products[0].Brutto = 1m;
            distributor.Allocate(ParameterType.Brutto, ParameterType.QtyTransp, 1);
            // 0.25 округляется до 0.3 дважды, последняя строка получает 1 - 0.6 = 0.4: итог сохраняется
            products.Select(p => p.Brutto).Should().Equal(0.3m, 0.3m, 0.4m, 0m);
        }
    }
}
