/*
 * Checks that the grouping manager's protected SumInto adds the customs payment amounts of several
 * products into one target product. A nested subclass makes SumInto callable from the test. Before
 * any test runs, a class-level setup uses reflection to put UserFieldsHelper into an initialized
 * state with an empty field type.
 */
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Models.Documents;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.Domain.UserField;
using System.Reflection;

namespace DALRETRO.Tests.Grouping
{
    [TestClass]
    public class FormatDTGroupingUnitTest
    {
        /// <summary>
        /// Subclass whose only role is to expose the protected SumInto to the test method.
        /// </summary>
        private sealed class TestFormatDTGroupManager : FormatDTGroupManager
        {           
            /// <summary>
            /// Gives the base constructor a document whose DocHeader carries today's EventDate, so
            /// the manager is built without loading a file.
            /// </summary>
            public TestFormatDTGroupManager()
                : base(new FormatDt()
                {
                    DocHeader = new DocHeader
                    {
                        EventDate = System.DateTime.Today
                    }
                })
            { }
            public void SumIntoProduct(Product sumInto, List<Product> products)
            {
                this.SumInto(sumInto, products);
            }
        }

        /// <summary>
        /// Writes UserFieldsHelper's private static fields directly. The names must match its
        /// non-public statics exactly, because GetField returns null for an unknown name and the
        /// chained SetValue would then throw.
        /// </summary>
        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            if (UserFieldsHelper.IsInitialized)
            {
                return;
            }

            typeof(UserFieldsHelper).GetField("userFieldsType",
                BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, typeof(EmptyUserFields));

            typeof(UserFieldsHelper).GetField("fields",
                BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, typeof(EmptyUserFields).GetFields(BindingFlags.Instance | BindingFlags.Public));

            typeof(UserFieldsHelper).GetField("isInitialized",
                BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, true);
        }

        /// <summary>
        /// Declares no public instance fields, so the "fields" array assigned above is empty.
        /// </summary>
        public class EmptyUserFields { }

        [TestMethod]
        public void FormatDTGrouping_SumInto_CustomsPayments()
        {
            var p1 = new Product()
            {
                Name = "Name1",
                Sbor = 1.25m,
                DutySum = 2.50m,
                AntidempingSum = 3.75m,
                NDSSum = 4.00m,
            };

            var p2 = new Product()
            {
                Name = "Name2",
                Sbor = 10.75m,
                DutySum = 20.50m,
                AntidempingSum = 30.25m,
                NDSSum = 40.00m,
            };

            var p3 = new Product()
            {
                Name = "Name3",
                Sbor = 100m,
                DutySum = 200m,
                AntidempingSum = 300m,
                NDSSum = 400m,
            };

            var sumInto = new Product();
            List<Product> ps = new List<Product>() { p1, p2, p3 };
            
            var manager = new TestFormatDTGroupManager();
            manager.SumIntoProduct(sumInto, ps);

            // Each total is the plain sum of the three inputs, e.g. Sbor 1.25 + 10.75 + 100 =
            // 112.00 and DutySum 2.50 + 20.50 + 200 = 223.00.
            Assert.AreEqual(112.00m, sumInto.Sbor);
            Assert.AreEqual(223.00m, sumInto.DutySum);
            Assert.AreEqual(334.00m, sumInto.AntidempingSum);
            Assert.AreEqual(444.00m, sumInto.NDSSum);
        }
    }
}
