/*
 * Checks that virtual group rows still get a formula's result when they are attached to a
 * document's product calculator before any formula is set. The group rows come from Tnved
 * grouping. UserFieldsHelper's three private static fields are swapped by reflection for the
 * nested Fields class, and the saved values are written back in finally so later tests see the
 * helper unchanged. Context.GetProductCalculator is called twice for the same document. The group
 * row's expected value holds only if the second call reaches the calculator that received the
 * attached rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AwesomeAssertions;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Expressions
{
    /// <summary>
    /// Расчетные пользовательские поля ДТ по формулам схемы.
    /// </summary>
    [TestClass]
    public class ProductCalculatorTests
    {
        /// <summary>
        /// Пользовательские поля так, как их строит UserFieldsHelper: поле "_Имя" и свойство "Имя".
        /// </summary>
        public class Fields
        {
            /// <summary>
            /// GetFields at the setup lists only these public backing fields. The properties just
            /// forward to them, so the values set by name "Price" and read by name "Double" go
            /// through these fields.
            /// </summary>
            public decimal? _Price;
            public decimal? _Double;
            public decimal? Price { get => _Price; set => _Price = value; }
            public decimal? Double { get => _Double; set => _Double = value; }
        }

        /// <summary>
        /// The positions matter: index 0 is the type, 1 the field list and 2 the initialized flag,
        /// as the SetValue calls and the restore loop below use them.
        /// </summary>
        private static readonly string[] HelperState = { "userFieldsType", "fields", "isInitialized" };

        /// <summary>
        /// Строки групп, подключенные к калькулятору документа при группировке (VFormatDTDocument),
        /// считаются, когда схема применяется позже (VRibbon, ExpressionSchemas).
        /// </summary>
        [TestMethod]
        public void GroupRowsAttachedWhenGrouping_AreCalculatedByTheSchemaAppliedLater()
        {
            var state = HelperState.Select(f => typeof(UserFieldsHelper).GetField(f, BindingFlags.Static | BindingFlags.NonPublic)).ToList();
            // The current values are captured before anything is changed, so finally can put them
            // back even when an assertion fails.
            var saved = state.Select(f => f.GetValue(null)).ToList();
            state[0].SetValue(null, typeof(Fields));
            state[1].SetValue(null, typeof(Fields).GetFields(BindingFlags.Instance | BindingFlags.Public));
            state[2].SetValue(null, true);
            try
            {
                var specification = Context.CreateSpecification("Схема");
                foreach (var price in new[] { 2m, 3m, 7m })
                {
                    // Prices 2 and 3 share one code and price 7 has another. Tnved grouping
                    // therefore builds one group from the first two rows, and the third stays
                    // alone.
                    var product = new Product { TnvedCode = price == 7m ? "0101210000" : "2208201400" };
                    UserFieldsHelper.SetData(product.UserFieldsObject, "Price", price);
                    specification.DocHeader.Products.Add(product);
                }
                var formatDt = Context.CreateNewFormatDTbyDoc(specification);
                GroupManager.GetGroupManager(formatDt).Execute(FormatDTGroupType.Tnved);
                // Attaching happens before SetExpressions. Only this order exercises the case in
                // the test name.
                Context.GetProductCalculator(formatDt).AttachProducts(formatDt.GroupItems.Where(p => p.IsVirtual).ToList());

                var calculator = Context.GetProductCalculator(formatDt);
                // Only the parameter has the UserField_ prefix; the expression reads Price from
                // each row.
                calculator.SetExpressions(new List<ExpressionInfo> { new ExpressionInfo { Parameter = "UserField_Double", Expression = "Price * 2" } });
                calculator.Evalute();

                calculator.Errors.Should().BeEmpty();
                // Price * 2 gives 4, 6 and 14 for the products. The group row expects 4, which
                // means its Price evaluates to 2 under this formula.
                formatDt.GroupItems.Select(p => (p.IsVirtual, UserFieldsHelper.GetData(p.UserFieldsObject, "Double", false)))
                    .Should().BeEquivalentTo(new[] { (false, (object)4m), (false, 6m), (false, 14m), (true, 4m) });
            }
            finally
            {
                for (int i = 0; i < state.Count; i++)
                    state[i].SetValue(null, saved[i]);
            }
        }
    }
}
