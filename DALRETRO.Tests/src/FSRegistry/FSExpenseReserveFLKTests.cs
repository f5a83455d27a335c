/*
 * Runs FLKContext checks over warehouse expenses whose rows already carry remainder figures.
 * CreateExpense builds one row that writes off exactly its remainder and one row that goes 3
 * beyond it. The tests cover three calls. The call with 2 and CheckRegNum3 off must leave both
 * results non-blocking. The call with 0 must block until RegNum3 is filled. The FormatDt write-off
 * control, switched on by UseFLKCSExpense, must stop the operation for the row beyond its
 * remainder.
 */
using System.Linq;
using AwesomeAssertions;
using DALRETRO.AppServices;
using DALRETRO.AppServices.FLK;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.FSRegistry
{
    /// <summary>
    /// ФЛК расхода перед резервом: строки сверх остатка склада (остатки записал пересчет расхода)
    /// уходят в результаты ФЛК2 и не останавливают резерв остальных строк.
    /// </summary>
    [TestClass]
    public class FSExpenseReserveFLKTests
    {
        [ClassInitialize]
        public static void Init(TestContext context)
        {
            // The helper is initialized only if no other test class has done it already, and it is
            // given null as its type.
            if (!UserFieldsHelper.IsInitialized)
                UserFieldsHelper.InitType(null);
        }

        private static FSExpense CreateExpense(out Product within, out Product beyond)
        {
            FSExpense expense = Context.CreateFSExpense("Расход");
            within = new Product { Name = "В остатке", QtyWriteOff = 5, QtyRemainder = 5, QtyAfterWriteOff = 0 };
            // Writing off 7 against a remainder of 4 leaves -3. The tests expect this row, and not
            // the one ending at 0, to be reported.
            beyond = new Product { Name = "Сверх остатка", QtyWriteOff = 7, QtyRemainder = 4, QtyAfterWriteOff = -3 };
            expense.Items.Add(within);
            expense.Items.Add(beyond);
            return expense;
        }

        /// Как резерв в ленте: без проверки номера ДТ, с предупреждениями навигатора.
        [TestMethod]
        public void Reserve_ProductsBeyondTheRemainsAreFLK2Results_AndTheUserMayGoOn()
        {
            FSExpense expense = CreateExpense(out Product within, out Product beyond);

            // Argument 2 with CheckRegNum3 off mirrors the reserve call. Both resulting areas must
            // allow the user to continue.
            var results = new FLKContext().ExecuteFSExpense(expense, 2, null, new FLKConfig { CheckRegNum3 = false });

            results.Should().HaveCount(2).And.OnlyContain(r => r.AllowContinue);
            results.Single(r => r.Area == FLKArea.FLK2).Products.Should().Equal(beyond);
            // The FLK1 message is only checked for the text "2".
            results.Single(r => r.Area == FLKArea.FLK1).Message.Should().Contain("2");
        }

        [TestMethod]
        public void Post_WithoutTheDeclarationNumber_IsStopped()
        {
            FSExpense expense = CreateExpense(out _, out _);

            var results = new FLKContext().ExecuteFSExpense(expense, 0, null);

            // With RegNum3 empty, the single FLK1 result is a blocker. After the number is set,
            // only FLK2 results remain.
            results.Where(r => r.Area == FLKArea.FLK1).Should().ContainSingle().Which.IsBlocker.Should().BeTrue();
            expense.RegNum3 = "0001234";
            new FLKContext().ExecuteFSExpense(expense, 0, null).Should().OnlyContain(r => r.Area == FLKArea.FLK2);
        }

        /// Контроль списания расхода таможенного склада: строка сверх остатка не дает продолжить.
        [TestMethod]
        public void CSExpenseWriteOffControl_ProductBeyondTheRemains_StopsTheOperation()
        {
            FormatDt expense = Context.CreateFormatDt("Расход СТЗ");
            var beyond = new Product { Name = "Сверх остатка", QtyAfterWriteOff = -1 };
            expense.Items.Add(new Product { Name = "В остатке", QtyAfterWriteOff = 0 });
            expense.Items.Add(beyond);

            // With UseFLKCSExpense off, the check returns no results even though one row is
            // negative.
            new FLKContext().ExecuteFormatDT(expense, 0, null).Should().BeEmpty();
            expense.UseFLKCSExpense = true;
            var results = new FLKContext().ExecuteFormatDT(expense, 0, null);

            // When the control is on, the only result refuses to continue, and it names just the
            // negative row.
            results.Should().ContainSingle().Which.AllowContinue.Should().BeFalse();
            results[0].Products.Should().Equal(beyond);
        }
    }
}
