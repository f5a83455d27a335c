/*
 * Dialog that lets the user build a formula from column names, operators and functions, preview
 * it, and write its result into one column of the tree for every specification product. Column
 * headers are registered in ExpressionConverter as "[Header]" keys for field names, so the typed
 * text is rewritten into an internal expression before ExpressionFactory compiles it against the
 * tree and view. Typing, button clicks, double-clicks and drags from the column list all edit the
 * same expression box, the last three through AddTextToExpression. Each edit starts a background
 * preview of the first ten products, while OK evaluates all of them and writes values only if none
 * fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DALRETRO.Domain.Models.Vsklad;
using DevExpress.Xpf.Grid;
using NCalc;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Expressions;
using DevExpress.Xpf.Core;
using System.Collections.ObjectModel;
namespace DALRETRO.Vsklad
{
    /// <summary>
    /// Логика взаимодействия для MergeWindow.xaml
    /// </summary>
    public partial class MergeWindow : Window
    {
        #region поля

        /// <summary>
        /// The tree and view are passed to ExpressionFactory so formulas can resolve columns, and
        /// the view is also used to find and update the rows of evaluated products.
        /// </summary>
        private readonly TreeListControl tree;
        private readonly TreeListView view;
        private readonly List<Product> sortedProducts;
        /// <summary>
        /// Only specification products, filtered once in the constructor; both the preview and OK
        /// iterate this list, so other products are never evaluated or changed.
        /// </summary>
        private readonly List<Product> specProducts;
        private ExpressionConverter expressionConverter;
        /// <summary>
        /// Button captions inserted verbatim. AddTextToExpression and IsFunction also use this
        /// list: when the text ends with a single-character entry such as "*" or "(", no "+" is
        /// added before the next operand.
        /// </summary>
        private readonly ObservableCollection<string> funcList = new ObservableCollection<string>() { "+","-","*","/","(",")", "ЧИСЛО()", "ОКРУГЛ()","ОКРУГЛВЕРХ()", "ОКРУГЛВНИЗ()","ОТБР()","ЕСЛИ()" };
        /// <summary>
        /// Index-aligned with constListView: button i shows constListView[i] and inserts
        /// constList[i] as a quoted literal, so both lists must keep the same length and order.
        /// </summary>
        private readonly ObservableCollection<string> constList = new ObservableCollection<string>() { " ", "-", ":" };
        private readonly ObservableCollection<string> constListView = new ObservableCollection<string>() { "пробел", "тире", "двоеточие" };
        #endregion 

        #region конструктор

        public MergeWindow(TreeListControl tree, TreeListView view, List<Product> sortedProducts)
        {
            InitializeComponent();
            this.tree = tree;
            this.view = view;
            this.sortedProducts = sortedProducts;
            this.specProducts = sortedProducts.Where(a => a.ProductType == VskladProductType.SpecificationProduct).ToList();
            // The converter must exist before GetAllColumns runs below, because that call
            // registers every column header in it.
            expressionConverter = new ExpressionConverter();
            var availableColumns = GetAvailableColumns();
            eResultColumn.ItemsSource = availableColumns;
            // The focused column is preselected only when it is also an editable string column;
            // otherwise nothing is selected and OK asks the user to choose.
            var focusedColumn = view.FocusedColumn as TreeListColumn;
            if (focusedColumn != null && availableColumns.Contains(focusedColumn))
            {
                eResultColumn.SelectedItem = focusedColumn;
            }
            lbColumns.ItemsSource = GetAllColumns();
            CreateButtonsFuncConsts();
        }
        #endregion

        #region DropHandling

        //для обработки перетаскивания перед полем ввода экспешн
        private void eExpression_DragOver(object sender, DragEventArgs e)
        {
        }

        //для обработки перетаскивания внутрь поля ввода экспешн(меняем свойства объекта перетаскивания, чтобы курсор показывал, что бросить можно)
        private void eExpression_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
        }

        //обработка происходит перед выполнением непосредственно вводом. здесь вводим текст в момент отпускания мыши 
        private void eExpression_Drop(object sender, DragEventArgs e)
        {
            object dropped = e.Data.GetData(DataFormats.StringFormat);
            // Drops that carry no string data are ignored.
            if (dropped == null)
            {
                return;
            }
            string data = dropped.ToString();
            AddTextToExpression(data);
            // Marking the drop handled keeps the text box's own drop handling from processing text
            // that AddTextToExpression has already inserted.
            e.Handled = true;
        }

        #endregion

        private void eExpression_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit, including those made by AddTextToExpression, requests a new preview.
            RunTask();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor has to be reset to the arrow on each early return below, since
            // nothing else restores it.
            Cursor = Cursors.Wait;
            var resultColumn = eResultColumn.SelectedItem as TreeListColumn;
            if (resultColumn == null)
            {
                Cursor = Cursors.Arrow;
                DXMessageBox.Show(this, "Выберите вычисляемый столбец.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Column headers and the Russian function names are rewritten to field names and
            // internal function names; an empty box yields an empty string and stops here.
            string expression = expressionConverter.UserFormatToExpression(this.eExpression.Text);
            if (string.IsNullOrEmpty(expression))
            {
                Cursor = Cursors.Arrow;
                DXMessageBox.Show(this, "Введите формулу.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            var nep = ExpressionFactory.CreateExpression(expression, this.tree, this.view);
            // Syntax errors are caught once here, before any product is evaluated.
            if (nep.HasErrors())
            {
                Cursor = Cursors.Arrow;
                DXMessageBox.Show(this, string.Format("Введена неправильная формула.\r\nОшибка: {0}", nep.Error), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Results are gathered first and written only afterwards, so a single failing product
            // leaves every row unchanged; a thrown exception is stored as that product's value and
            // detected in the next step.
            var results = new Dictionary<Product, object>();
            for (int i = 0; i < this.specProducts.Count; i++)
            {
                var product = specProducts[i];
                // The same compiled expression is reused; only the Product parameter changes for
                // each row.
                nep.Parameters["Product"] = product;
                try
                {
                    var result = nep.Evaluate();
                    results.Add(product, result);
                }
                catch (Exception ex)
                {
                    results.Add(product, ex);
                }
            }
            var errors = results.Values.Where(a => a is Exception).ToList();
            if (errors.Count > 0)
            {
                Cursor = Cursors.Arrow;
                // Only the first failure is reported: with three failing products the user sees
                // one message.
                var error = (Exception)errors[0];
                DXMessageBox.Show(this, error.Message, "Ошибка.", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            foreach (var product in results.Keys)
            {
                var result = results[product];
                var row = view.GetNodeByContent(product);
                view.SetNodeValue(row, resultColumn, result);
            }
            Cursor = Cursors.Arrow;
            // The window closes only after a successful write; every error path above keeps it
            // open for correction.
            Close();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private List<TreeListColumn> GetAllColumns()
        {
            // Columns without header text and the InvoiceDocumentsText field are left out, and the
            // list is sorted by header for the list box.
            var columns = tree.Columns.Where(a => !string.IsNullOrEmpty((string)a.Header) && a.FieldName != "InvoiceDocumentsText").OrderBy(a => (string)a.Header).ToList();
            foreach (var column in columns)
            {
                // Each header is registered as "[Header]" for its FieldName, so a column headed
                // Цена with field name Price turns "[Цена]*2" into "Price*2". AddToDict keeps the
                // first mapping when two columns share a header.
                expressionConverter.AddToDict(string.Format("[{0}]", (string)column.Header), column.FieldName);
            }
            return columns;
        }

        private List<TreeListColumn> GetAvailableColumns()
        {
            // Only string-typed columns that have a header, are not read-only and do not have
            // editing explicitly disabled can receive the result.
            return tree.Columns.Where(a => a.FieldType == typeof(String) && !string.IsNullOrEmpty((string)a.Header) && !a.ReadOnly && a.AllowEditing != DevExpress.Utils.DefaultBoolean.False)
                               .OrderBy(a => (string)a.Header)
                               .ToList();
        }

        private void CreateButtonsFuncConsts()
        {
            foreach (var fl in funcList)
            {
                Button bt = new Button() { Content = fl};
                bt.Click += button_func_Click;
                bt.Width = 55;
                // Single-character operators get 55-unit buttons, function names 110.
                if (fl.Length > 1) bt.Width = 110;
                this.wpFuncs.Children.Add(bt);
            }
            for (int i = 0; i < constList.Count; i++)
            {
                // The caption is the readable name; Tag holds the character that is actually
                // inserted.
                Button bt = new Button() { Content = constListView[i], Tag = constList[i] };
                bt.Click += button_const_Click;
                this.stackConst.Children.Add(bt);
            }
        }

        private void button_func_Click(object sender, RoutedEventArgs e)
        {
            var text = ((Button)sender).Content.ToString();
            AddTextToExpression(text);
        }

        private void button_const_Click(object sender, RoutedEventArgs e)
        {
            // Constants are quoted as string literals, so the space button inserts a space between
            // single quotes.
            var text = string.Format("'{0}'", ((Button)sender).Tag);
            AddTextToExpression(text);
        }
        /// <summary>
        /// позволяет вставлять текст сразу после выражения без знака +
        /// </summary>
        /// <param name="text"></param>
        private void AddTextToExpression(String text)
        {
            var temptext = text;
            // When the caret is at the end of non-empty text and the piece is not a funcList
            // button, "+" is prepended unless the text ends with an operator or "(". Example:
            // "[Цена]" plus a double-clicked "[Кол]" gives "[Цена]+[Кол]", but "[Цена]*" plus it
            // gives "[Цена]*[Кол]".
            if ((!String.IsNullOrEmpty(eExpression.Text)) && (eExpression.Text.Length > 0) && (eExpression.Text.Length == eExpression.CaretIndex) && (!funcList.Contains(temptext)))
            {
                string lasttext = eExpression.Text.Substring(eExpression.Text.Length - 1);
                if (!IsFunction(lasttext)) temptext = "+" + temptext;
            }
            // The text replaces any selection at the caret; the selection is then collapsed and
            // the caret moved past the inserted text.
            eExpression.SelectedText = temptext;
            eExpression.SelectionLength = 0;
            eExpression.Focus();
            eExpression.CaretIndex = eExpression.CaretIndex + temptext.Length;
            // For entries ending in "()", the caret steps back one place so it lands between the
            // parentheses, e.g. after "ОКРУГЛ()" typing continues inside it.
            if ((temptext.EndsWith("()")) && (eExpression.CaretIndex > 0))
                eExpression.CaretIndex = eExpression.CaretIndex - 1; 
        }
        /// <summary>
        /// проверяет на принадлежность спискам методов или констант
        /// </summary>
        /// <param name="stext"></param>
        /// <returns></returns>
        private bool IsFunction(String stext)
        {
            // A closing parenthesis ends an operand, so returning false makes AddTextToExpression
            // put "+" after it; other funcList entries count as operators.
            if (stext == ")") return false;
            return funcList.Contains(stext);
        }

        private void lbColumns_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            UIElement dataContainer;
            var item = GetObjectDataFromPoint(lbColumns, e.GetPosition(lbColumns), out dataContainer);
            if (item is TreeListColumn)
            {

                // A column item is inserted in its "[Header]" form, the same key registered in the
                // converter.
                item = string.Format("[{0}]", (string)((TreeListColumn)item).Header);
            }
            if (item == null)
            {
                return;
            }
            AddTextToExpression(item.ToString());
        }

        /// <summary>
        /// Hit-tests the point, then walks up the visual tree until ItemContainerGenerator
        /// recognises an item container and returns that container's item; hitting nothing or
        /// reaching the ListBox itself yields null.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point, out UIElement dataContainer)
        {
            dataContainer = null;
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    if (element == source)
                    {
                        return null;
                    }
                }
                if (data != DependencyProperty.UnsetValue)
                {
                    dataContainer = element;
                    return data;
                }
            }
            return null;
        }

        private void lbColumns_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only single presses start a drag; the second press of a double-click is left to
            // lbColumns_MouseDoubleClick.
            if (e.ClickCount > 1)
            {
                return;
            }
            var lb = (ListBox)sender;
            UIElement element;
            var item = GetObjectDataFromPoint(lb, e.GetPosition(lb), out element);
            if (item is TreeListColumn)
            {
                item = string.Format("[{0}]", (string)((TreeListColumn)item).Header);
            }
            if (item == null)
            {
                return;
            }
            // The dragged data is the bracketed header string, which eExpression_Drop reads back
            // in string format.
            DragDrop.DoDragDrop(lb, item, DragDropEffects.Move);
        }
        private void RunTask()
        { 

            // Text changes can arrive before the constructor creates the converter, for example
            // while InitializeComponent sets up the text box.
            if (expressionConverter == null)
                return;
            // With auto-calculation off no preview is computed; chkAutocalc_Checked restarts it
            // when switched on.
            if (chkAutocalc.IsChecked == false)
                return;
            // While a preview runs the edit is only flagged; ShowResults calls this method again
            // when it finishes, so a burst of typing leads to at most one pending rerun.
            if (isTaskinProgess)
            {
                wasChanges = true;
                return;
            }
            string expression = expressionConverter.UserFormatToExpression(eExpression.Text);

            if (String.IsNullOrEmpty(expression))
            {
                lbResults.ItemsSource = null;
                return;
            }
            // Evaluation runs on a thread-pool task so typing is not blocked.
            Task.Factory.StartNew(() => ShowResults(expression));

        }
        /// <summary>
        /// Static, so these flags are shared by every MergeWindow instance; isTaskinProgess is set
        /// while ShowResults runs and wasChanges records edits made meanwhile.
        /// </summary>
        private static bool isTaskinProgess = false;
        private static bool wasChanges = false;

        private void ShowResults(string expStr)
        {
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            if (expStr == null) throw new ArgumentNullException("expStr");
            if (isTaskinProgess)
            { return; }
            

            isTaskinProgess = true;
            wasChanges = false;
          
            try
            {
                var results = new List<string>();
                var expr = ExpressionFactory.CreateExpression(expStr, tree, view);
                var index = 0;
                for (int i = 0; i < this.specProducts.Count; i++)
                {
                    index++;
                    // The preview covers at most the first ten specification products: with 25
                    // products only 10 lines appear.
                    if (index > 10)
                        break;
                    var product = specProducts[i];
                    
                    expr.Parameters["Product"] = product;
                    object result;
                    try
                    {
                        result = expr.Evaluate();
                    }
                    catch (Exception exception)
                    {
                        // A failing product shows the expression's error text, or the exception
                        // message when there is none, instead of stopping the preview.
                        result = expr.Error != null ? expr.Error : exception.Message;
                    }
                    results.Add(result != null ? result.ToString() : string.Empty);
                }
                // The list box belongs to the UI thread, so the results are assigned through the
                // Dispatcher.
                Dispatcher.Invoke(() =>
                {
                    lbResults.ItemsSource = results;
                });

            }
            catch (Exception)
            {
            }
            finally
            {
                // The flag is cleared even after an exception; otherwise later edits would only
                // set wasChanges and previews would stop.
                isTaskinProgess = false;
                
                if (wasChanges)
                {
                    // If the text changed during this run, RunTask is called again on the UI
                    // thread with the current text.
                    Dispatcher.Invoke(RunTask);
                }
            }
           
        }

        /// <summary>
        /// Translates between formula text and internal expression by plain substring replacement
        /// over a dictionary holding the function names set in the constructor plus column headers
        /// added through AddToDict.
        /// </summary>
        public class ExpressionConverter
        {
            Dictionary<string, string> ReplaceDict { get; set; }

            public void AddToDict(string userFormat, string internalformat)
            {
                // An existing key is kept, so a duplicate is ignored rather than throwing.
                if (!ReplaceDict.ContainsKey(userFormat))
                {
                    ReplaceDict.Add(userFormat, internalformat);
                }
            }
            public ExpressionConverter()
            {
                this.ReplaceDict = new Dictionary<string, string>();
                // Keys include the opening parenthesis, so "ОКРУГЛ(" does not match inside
                // "ОКРУГЛВЕРХ(" and the two are replaced independently.
                this.ReplaceDict.Add("ОКРУГЛ(", "Round(");
                this.ReplaceDict.Add("ОКРУГЛВЕРХ(", "Ceiling(");
                this.ReplaceDict.Add("ОКРУГЛВНИЗ(", "Floor(");
                this.ReplaceDict.Add("ОТБР(", "Truncate(");
                this.ReplaceDict.Add("ЕСЛИ(", "if(");
                this.ReplaceDict.Add("ЧИСЛО(", "INT(");
            }

            public string UserFormatToExpression(string expression)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(expression);

                foreach (var item in this.ReplaceDict)
                {
                    // Every occurrence of each key is replaced wherever it appears in the text.
                    sb.Replace(item.Key, item.Value);
                }

                return sb.ToString();
            }

            public string ExpressionToUserFormat(string expression)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(expression);

                foreach (var item in this.ReplaceDict)
                {
                    // The reverse direction replaces each internal value with its user key.
                    sb.Replace(item.Value, item.Key);
                }

                return sb.ToString();
            }
        }

        private void chkAutocalc_Checked(object sender, RoutedEventArgs e)
        {
            if (chkAutocalc.IsChecked == true)
            {
                // Turning auto-calculation on previews the current text at once instead of waiting
                // for the next edit.
                RunTask();
            }
        }
    }
}
