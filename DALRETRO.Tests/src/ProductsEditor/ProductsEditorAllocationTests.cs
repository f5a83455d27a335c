/*
 * Exercises the static Context helpers of the products editor in memory: spreading a total over
 * products, allocating additional expenses and package counts by a chosen base, managing the
 * numbered additional-expense columns of a DT document, and evaluating a per-product formula. Each
 * test builds plain Product objects, calls a Context method that writes into them, and reads the
 * properties back. The only shared setup is the user-field type initialization.
 */
using System.Collections.Generic;
using System.Linq;
using AwesomeAssertions;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Enums;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Infrastructure.Expressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.ProductsEditor
{
    /// <summary>
    /// Редактор товаров: итог колонки и дополнительные затраты распределяются по товарам,
    /// колонки дополнительных расходов ДТ, формула по товару.
    /// </summary>
    [TestClass]
    public class ProductsEditorAllocationTests
    {
        [ClassInitialize]
        public static void Init(TestContext context)
        {
            // Products need the user-field type; no user fields are configured here.
            if (!UserFieldsHelper.IsInitialized)
                UserFieldsHelper.InitType(null);
        }

        [TestMethod]
        public void AllocateSum_NewTotalKeepsProportions_RoundingRemainderGoesToLargestShare()
        {
            var products = new List<Product>
            {
                new Product { InvoiceCost = 5m },
                new Product { InvoiceCost = 5m },
                new Product { InvoiceCost = 10m },
            };

            // The new total of 100 is split in proportion to the current values 5:5:10, which
            // gives 25, 25 and 50 at two decimals.
            Context.AllocateSum(products, 100m, ParameterType.InvoiceCost, 2);

            // 25 + 25 + 50; a total that does not divide evenly keeps its sum exactly.
            products.Select(p => p.InvoiceCost).Should().Equal(25m, 25m, 50m);

            // A second call rescales the values already allocated, 25:25:50, so proportions
            // survive repeated allocation.
            Context.AllocateSum(products, 10m, ParameterType.InvoiceCost, 2);
            products.Select(p => p.InvoiceCost).Should().Equal(2.5m, 2.5m, 5m);

            var equal = new List<Product> { new Product { InvoiceCost = 1m }, new Product { InvoiceCost = 1m }, new Product { InvoiceCost = 1m } };
            Context.AllocateSum(equal, 100m, ParameterType.InvoiceCost, 2);
            // Equal thirds of 100 round to 33.33 each and sum to 99.99. The missing 0.01 goes to a
            // single share, here the first, so the column still totals exactly 100.
            equal.Select(p => p.InvoiceCost).Should().Equal(33.34m, 33.33m, 33.33m);
        }

        [TestMethod]
        public void AllocateSum_IntegerColumnGetsWholeNumbers_AndZeroColumnIsSplitEvenly()
        {
            var products = new List<Product> { new Product(), new Product(), new Product() };

            // PackCount holds whole numbers, so the decimals argument adds no fractions. With all
            // three values zero, the 10 is split evenly as 3 each, and the leftover 1 goes to the
            // first product.
            Context.AllocateSum(products, 10m, ParameterType.PackCount, 2);

            products.Select(p => p.PackCount).Should().Equal(4, 3, 3);
        }

        [TestMethod]
        public void AllocateAdditionalExpenses_FollowsTheChosenBase()
        {
            var products = new List<Product>
            {
                new Product { InvoiceCost = 100m, Netto = 1m, Brutto = 3m },
                new Product { InvoiceCost = 300m, Netto = 3m, Brutto = 1m },
            };

            // Invoice costs of 100:300 turn the 40 into 10 and 30. The Brutto call that follows
            // (3:1) overwrites G13a with 30 and 10.
            Context.AllocateAdditionalExpenses(products, 40m, ParameterType.G13a, AllocateAdditionalExpensesMode.InvoiceCost);
            products.Select(p => p.G13a).Should().Equal(10m, 30m);

            Context.AllocateAdditionalExpenses(products, 40m, ParameterType.G13a, AllocateAdditionalExpensesMode.Brutto);
            products.Select(p => p.G13a).Should().Equal(30m, 10m);

            // Netto 1:3 gives 1.25 and 3.75 places out of 5. As whole numbers these become 1 and
            // 4, which keeps the total at 5.
            Context.AllocatePackCount(products, 5m, AllocateAdditionalExpensesMode.Netto);
            products.Select(p => p.PackCount).Should().Equal(1, 4);
        }

        [TestMethod]
        public void AllocatePackCountByDescription_EachDescriptionGetsItsPlacesOnItsFirstProduct()
        {
            var products = new List<Product>
            {
                new Product { PackDescription = "BOX" },
                new Product { PackDescription = "PALLET" },
                new Product { PackDescription = "BOX" },
            };

            // The 4 places are assigned per distinct PackDescription. The first BOX product and
            // the PALLET product each get 2 in PackCount. The second BOX product gets 0 in
            // PackCount but 1 in PackCountPart.
            Context.AllocatePackCountByDescription(products, 4m, AllocateAdditionalExpensesMode.Description);

            products.Select(p => p.PackCount).Should().Equal(2, 2, 0);
            products[2].PackCountPart.Should().Be(1);
        }

        [TestMethod]
        public void AddExpensesColumns_AreTakenInOrder_AllocatedAndCleared()
        {
            var document = Context.CreateFormatDt("ADD_EXPENSES");
            document.Items.Add(new Product { InvoiceCost = 100m, Brutto = 1m });
            document.Items.Add(new Product { InvoiceCost = 300m, Brutto = 1m });

            // Free columns are handed out in numeric order. Making AddExpenses1 visible makes
            // AddExpenses2 the next free one, and clearing AddExpenses1 later makes it free again.
            Context.GetFreeAddExpensesParameter(document).Should().Be(ParameterType.AddExpenses1);
            Context.SetVisibleAddExpenses(document, ParameterType.AddExpenses1, true);
            Context.SetAddExpensesName(document, ParameterType.AddExpenses1, "Фрахт");
            Context.GetFreeAddExpensesParameter(document).Should().Be(ParameterType.AddExpenses2);
            document.TitleAddExpenses1.Should().Be("Фрахт");

            Context.AllocateAddExpenses(document.Items.ToList(), 20m, AllocateAdditionalExpensesMode.InvoiceCost, ParameterType.AddExpenses1);
            document.Items.Select(p => p.AddExpenses1).Should().Equal(5m, 15m);

            // Clearing takes the property name, not the parameter. It resets the products' values
            // to null and also hides the column.
            Context.ClearAddExpences(Context.GetAddExpensesPropertyName(ParameterType.AddExpenses1), document);
            document.Items.Should().OnlyContain(p => p.AddExpenses1 == null);
            document.VisibleAddExpenses1.Should().BeFalse();
            Context.GetFreeAddExpensesParameter(document).Should().Be(ParameterType.AddExpenses1);

            // Once AddExpenses1 to AddExpenses10, parsed from their names, are all visible, no
            // free column remains, so adding another one is refused.
            foreach (var parameter in Enumerable.Range(1, 10).Select(i => (ParameterType)System.Enum.Parse(typeof(ParameterType), "AddExpenses" + i)))
                Context.SetVisibleAddExpenses(document, parameter, true);
            Context.AllowAddAddExpenses(document).Should().BeFalse();
        }

        [TestMethod]
        public void SpecificationExpression_ReadsTheProductsFields()
        {
            var expression = ExpressionFactory.CreateSpecificationExpression("if([InvoiceCost] > 10, CONCAT([Name], '!'), 'small')");

            // The same parsed expression is reused. Replacing the Product parameter between calls
            // is enough to evaluate it for another product.
            expression.Parameters["Product"] = new Product { Name = "Bolt", InvoiceCost = 12m };
            expression.Evaluate().Should().Be("Bolt!");

            expression.Parameters["Product"] = new Product { Name = "Nut", InvoiceCost = 2m };
            expression.Evaluate().Should().Be("small");
        }
    }
}
