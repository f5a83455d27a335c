/*
 * Edits a calculated field formula and shows its value for the first product. The text box holds
 * the user format, and Expression converts through ExpressionConverter in each direction. Every
 * text change evaluates the converted formula on the first product passed to SetData.
 * Double-clicking a function inserts its name at the caret, which changes the text and triggers a
 * new evaluation. SetEditorMode only stores the mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Infrastructure.Expressions;

namespace DALRETRO.ExpressionEditors
{
    /// <summary>
    /// Редактор формулы расчетного поля. Формула показывается в формате пользователя
    /// (ОКРУГЛ(, ЕСЛИ( ...), Expression отдаёт и принимает формулу в формате вычисления.
    /// Под формулой — её значение для первого товара документа.
    /// </summary>
    public partial class VExpressionEdit : UserControl
    {
        /// <summary>
        /// The names inserted by a double click. Each ends with an opening bracket, so the user can
        /// type the arguments next.
        /// </summary>
        private static readonly string[] UserFunctions = { "ОКРУГЛ(", "ОКРУГЛВЕРХ(", "ОКРУГЛВНИЗ(", "ОТБР(", "ЕСЛИ(", "ЧИСЛО(" };

        private readonly ExpressionConverter expressionConverter = new ExpressionConverter();
        private List<Product> products = new List<Product>();
        private ExpressionEditorMode mode;

        public VExpressionEdit()
        {
            InitializeComponent();
            listFunctions.ItemsSource = UserFunctions;
        }

        /// <summary>
        /// Формула в формате вычисления
        /// </summary>
        public string Expression
        {
            // Each read converts the whole text again, so every text change costs one conversion
            // in ShowResult.
            get => expressionConverter.UserFormatToExpression(eExpression.Text ?? string.Empty);
            // Setting the text raises TextChanged, so assigning Expression also refreshes the
            // result line. A null formula shows an empty box.
            set => eExpression.Text = expressionConverter.ExpressionToUserFormat(value ?? string.Empty);
        }

        public void SetEditorMode(ExpressionEditorMode mode)
        {
            this.mode = mode;
        }

        /// <summary>
        /// Товары документа; по первому показывается значение формулы
        /// </summary>
        public void SetData(List<Product> products)
        {
            // A null list is replaced with an empty one, so ShowResult can call FirstOrDefault
            // without a null check.
            this.products = products ?? new List<Product>();
            ShowResult();
        }

        private void eExpression_TextChanged(object sender, TextChangedEventArgs e)
        {
            ShowResult();
        }

        private void ShowResult()
        {
            var product = products.FirstOrDefault();
            var expression = Expression;
            // When there is no product or the formula is blank, the result line is cleared without
            // evaluating.
            if (product == null || string.IsNullOrWhiteSpace(expression))
            {
                tbResult.Text = string.Empty;
                return;
            }

            try
            {
                // A new specification expression is built on each change and given the product
                // under the parameter name "Product". Any exception from building or evaluating,
                // such as an incomplete formula while the user is typing, is shown as an error
                // line instead of being thrown.
                var specificExpression = ExpressionFactory.CreateSpecificationExpression(expression);
                specificExpression.Parameters["Product"] = product;
                // A null result shows the prefix with nothing after it.
                tbResult.Text = "Результат для первого товара: " + (specificExpression.Evaluate()?.ToString() ?? string.Empty);
            }
            catch (Exception ex)
            {
                tbResult.Text = "Ошибка: " + ex.Message;
            }
        }

        private void listFunctions_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(listFunctions.SelectedItem is string function))
                return;

            // The caret moves past the inserted name, and focus returns from the list to the text
            // box so the user can type the arguments at once. The Text assignment raises
            // TextChanged first, so the result is refreshed with the new text.
            var caret = eExpression.CaretIndex;
            eExpression.Text = eExpression.Text.Insert(caret, function);
            eExpression.CaretIndex = caret + function.Length;
            eExpression.Focus();
        }
    }
}
