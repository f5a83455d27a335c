/*
 * Tests that FSExpenseWriteOffService copies each row's FSIdentifier into VinCode when it
 * generates write-off data, both for a single currency group and when rows are split across
 * currencies. AddRow builds the rows with the quantity, cost and currency under test.
 * PrepareProducts groups them by currency, and that grouping is what GenerateByOneGroup or
 * GenerateByManyGroups receives. After generation, VinCode is the key GetProductsFromFormatDTByVIN
 * uses to find the matching specification row. A third test reaches a private static method of
 * FSRegistryContext by reflection and checks that it leaves write-off quantities unchanged.
 */
using System;
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Grouping
{
    /// <summary>
    /// списание: идентификатор строки ставится в код готовой продукции (VinCode)
    /// </summary>
    [TestClass]
    public class FSExpenseWriteOffFinishedGoodsCodeTest : BaseDbTest
    {
        [TestMethod]
        public void WriteOff_WritesIdentifierToFinishedGoodsCode()
        {
            var currency = GetCurrency("USD");
            var expense = Context.CreateFSExpense("код готовой продукции");
            var product1 = AddRow(expense, "ID-1", 10, currency);
            var product2 = AddRow(expense, "ID-2", 20, currency);
            product2.VinCode = "OTHER"; // код заполнен, но не равен идентификатору
            var product3 = AddRow(expense, "", 15, currency);
            product3.VinCode = "VIN-3"; // без идентификатора код не трогается

            var service = new FSExpenseWriteOffService();
            var products = service.PrepareProducts(expense);
            // All three rows use USD, so only the first group from PrepareProducts is passed to
            // generation.
            service.GenerateByOneGroup(expense, products.GroupedByCurrencyProducts.First());

            Assert.AreEqual("ID-1", product1.VinCode, "Пустой код заполняется идентификатором");
            Assert.AreEqual("ID-2", product2.VinCode, "Код готовой продукции равен идентификатору");
            Assert.AreEqual("VIN-3", product3.VinCode, "Без идентификатора код не меняется");

            foreach (var product in new[] { product1, product2 })
            {
                // по коду находится строка спецификации с количеством списания
                var writeOffRows = expense.GetProductsFromFormatDTByVIN(product.VinCode);
                // Each identifier must match exactly one specification row. That row's QtyTransp
                // must equal the expense row's QtyWriteOff, which is 10 for ID-1 and 20 for ID-2.
                Assert.AreEqual(1, writeOffRows.Count, "Строка расхода находит свою строку спецификации");
                Assert.AreEqual(product.QtyWriteOff, writeOffRows.First().QtyTransp);
            }
        }

        [TestMethod]
        public void WriteOffByCurrencies_WritesIdentifierToFinishedGoodsCodeInEveryExpense()
        {
            var expense = Context.CreateFSExpense("код готовой продукции по валютам");
            AddRow(expense, "ID-1", 10, GetCurrency("USD"));
            AddRow(expense, "ID-2", 20, GetCurrency("EUR"));

            var service = new FSExpenseWriteOffService();
            // Both currency groups are passed at once. The original expense keeps one currency's
            // rows, and the returned list holds only the expenses created for the other groups.
            var expenses = service.GenerateByManyGroups(expense, service.PrepareProducts(expense).GroupedByCurrencyProducts);

            Assert.AreEqual(1, expenses.Count); // вторая валюта выносится в отдельный расход
            // Rows from both expenses are pooled, so the check does not depend on which currency
            // stayed in the original expense.
            var allProducts = expense.Items.Concat(expenses[0].Items).ToList();
            Assert.AreEqual(2, allProducts.Count);
            Assert.IsTrue(allProducts.All(p => p.VinCode == p.FSIdentifier), "Код готовой продукции в каждом расходе");
        }

        [TestMethod]
        public void MultiplyByFinishedGoodsQty_DoesNotChangeWriteOffRows()
        {
            var currency = GetCurrency("USD");
            var expense = Context.CreateFSExpense("норма списания");
            var products = new[] { AddRow(expense, "ID-1", 10, currency), AddRow(expense, "ID-2", 20, currency) };
            foreach (var product in products)
            {
                // Each row's RateWriteOff is set equal to its QtyWriteOff, 10 and 20, before
                // generation runs. The final asserts expect QtyWriteOff to still be 10 and 20.
                product.RateWriteOff = product.QtyWriteOff;
            }

            var service = new FSExpenseWriteOffService();
            service.GenerateByOneGroup(expense, service.PrepareProducts(expense).GroupedByCurrencyProducts.First());

            // множитель не меняет количество списания
            var method = typeof(FSRegistryContext).GetMethod("MultiplyByProcessedProductsCount",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // The method is non-public and static, so it is found with those binding flags and
            // invoked with a null target. If it is renamed or made public, GetMethod returns null,
            // Invoke throws, and the test fails.
            method.Invoke(null, new object[] { expense });

            Assert.AreEqual(10m, products[0].QtyWriteOff);
            Assert.AreEqual(20m, products[1].QtyWriteOff);
        }

        /// <summary>
        /// Looks up a currency in the catalog by its three-letter code. If the database lacks it,
        /// the test fails with a message naming the code, instead of letting a null reach the rows.
        /// </summary>
        private static Currency GetCurrency(string alpha3)
        {
            var currency = Context.SessionManager.Catalogs.Currency.GetByAlpha3Code(alpha3);
            Assert.IsNotNull(currency, "В справочнике нет " + alpha3);
            return currency;
        }

        /// <summary>
        /// Appends a row to the expense through Items.Add and fills the fields that write-off
        /// generation reads. InvoiceCost is qty times 100, so a quantity of 10 gives 1000. Every
        /// row shares the same FSNumDT, FSGoodyNum and unit, so rows differ only by identifier,
        /// quantity and currency.
        /// </summary>
        private static Product AddRow(FSExpense expense, string identifier, decimal qty, Currency currency)
        {
            var product = expense.Items.Add();
            product.Name = "ТОВАР " + identifier;
            product.FSIdentifier = identifier;
            product.FSNumDT = "55106/010926/0000001";
            product.FSGoodyNum = 1;
            product.Unit = Context.SessionManager.Catalogs.Unit.GetByCode("796");
            product.QtyWriteOff = qty;
            product.InvoiceCost = qty * 100m;
            product.Currency = currency;
            return product;
        }
    }
}
