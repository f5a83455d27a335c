/*
 * Lists the table's columns, lets the user build a formula from them and accepts the formula only
 * if it parses. A double click inserts the bracketed column name at the caret. Any edit clears the
 * error text. OK parses the text with ExpressionFactory, and only on success sets
 * ExpressionChanged and closes. Cancel closes with ExpressionChanged still false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;
using DALRETRO.Infrastructure.Expressions;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.Import.Expressions
{
    /// <summary>
    /// Редактор формулы вычисляемого столбца импорта: столбцы таблицы ([A], [B] ...) вставляются
    /// двойным щелчком, OK принимает формулу, которая разбирается без ошибок. Окно немодальное:
    /// результат читается после закрытия из ExpressionChanged и ExpressionString.
    /// </summary>
    public partial class ExpressionBuilderWindow : DXWindow
    {
        public ExpressionBuilderWindow(ExDataTable dataTable)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            // The caption is added only if it exists and differs from the name. Column A with
            // caption Price shows as "[A] Price"; column A with caption A shows as "[A]".
            listColumns.ItemsSource = dataTable.Columns.OfType<ExDataColumn>()
                .Select(c => "[" + c.ColumnName + "]" + (string.IsNullOrEmpty(c.Caption) || c.Caption == c.ColumnName ? string.Empty : " " + c.Caption))
                .ToList();
        }

        /// <summary>Whether the window was closed with OK.</summary>
        public bool ExpressionChanged { get; private set; }

        public string ExpressionString
        {
            get { return textExpression.Text; }
            set { textExpression.Text = value; }
        }

        private void listColumns_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = listColumns.SelectedItem as string;
            if (item == null)
                return;
            // Keeps the text up to and including the first ']', so "[A] Price" inserts "[A]".
            var name = item.Substring(0, item.IndexOf(']') + 1);
            var caret = textExpression.CaretIndex;
            textExpression.Text = textExpression.Text.Insert(caret, name);
            // Moving the caret past the inserted name makes repeated double clicks add names one
            // after another.
            textExpression.CaretIndex = caret + name.Length;
            textExpression.Focus();
        }

        private void textExpression_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The error is cleared on any edit, so it never describes text that has since changed.
            textError.Text = string.Empty;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            var expression = ExpressionFactory.CreateExpression(ExpressionString ?? string.Empty);
            // Empty or whitespace text is checked first and gets its own message. Otherwise the
            // parser's error is shown and the window stays open.
            if (string.IsNullOrWhiteSpace(ExpressionString) || expression.HasErrors())
            {
                textError.Text = string.IsNullOrWhiteSpace(ExpressionString) ? "Введите формулу" : expression.Error;
                return;
            }
            ExpressionChanged = true;
            Close();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
