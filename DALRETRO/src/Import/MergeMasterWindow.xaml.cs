/*
 * Builds a merge expression from a variable list of inputs, each a constant or a table field, and
 * previews its result on the first imported rows. Each input is a MergeFieldValue in
 * mergeFieldList, paired with a VImportFieldsEdit bound to its Value. Editing a value raises
 * ListChanged, which calls RunTask to rebuild the expression string and evaluate it on a
 * background task in ShowResults. The isTaskinProgess and wasChanges flags turn edits made during
 * an evaluation into a single rerun instead of parallel tasks. After the window closes, callers
 * read IsOk and GetExpression.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using DALRETRO.Domain.Annotations;
using DALRETRO.Helpers;
using DALRETRO.Infrastructure.Expressions;
using DALRETRO.Infrastructure.Import;
using NCalc;
using NCalc.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Expression = NCalc.Expression;

namespace DALRETRO.Import
{
    /// <summary>
    /// Логика взаимодействия для MergeMasterWindow.xaml
    /// </summary>
    public partial class MergeMasterWindow : DXWindow
    {
        private readonly ExDataTable dataTable;
        private readonly MergeColumnsList mergeColumnList;
        private readonly MergeFieldList mergeFieldList;
        /// <summary>
        /// isTaskinProgess marks a running preview; wasChanges records that RunTask was called
        /// meanwhile, so ShowResults starts one more run when it finishes.
        /// </summary>
        bool isTaskinProgess = false, wasChanges = false;

        /// <summary>
        /// When a column is given, its existing function expression is split back into one input
        /// per argument, so an earlier merge can be edited.
        /// </summary>
        public MergeMasterWindow(ExDataTable dataTable, ExDataColumn column = null)
        {
            InitializeComponent();

            WindowHelper.SetSmallIcon(this);

            this.dataTable = dataTable;
            this.mergeColumnList = new MergeColumnsList(dataTable);
            this.mergeFieldList = new MergeFieldList(dataTable);

            // если передана колонка - то заполняем список
            if (column != null)
            {
                Expression exp = column.GetExpression();
                if (exp != null)
                {
                    Function func = exp.ParsedExpression as Function;
                    if (func != null)
                    {
                        // Identifier arguments are turned into the bracketed form the editors use,
                        // and string constants are used as they are; a non-string constant gives
                        // an empty input, and other argument kinds add nothing.
                        foreach (var expr in func.Expressions)
                        {
                            if (expr is Identifier)
                                CreateItem(GetFieldName(((Identifier)expr).Name));
                            else if (expr is ValueExpression)
                                CreateItem(((ValueExpression)expr).Value as string);
                        }
                        // ListChanged is not yet subscribed at this point, so the preview for the
                        // restored inputs has to be started explicitly.
                        RunTask();
                    }
                }
            }

            // At least two inputs are shown: with none restored, two empty ones are added, and
            // with one restored, two more are added, giving three.
            if (mergeFieldList.Count < 2)
            {
                CreateItem();
                CreateItem();
            }
            // Subscribed last, so the items created above raise no preview runs through this
            // handler.
            mergeFieldList.ListChanged += mergeFieldList_ListChanged;
        }

        /// <summary>
        /// Matches columnName case-insensitively against the table columns and returns "[name.
        /// caption]", so column A with caption Sum gives [A. Sum]; an unmatched name is returned
        /// unchanged.
        /// </summary>
        private string GetFieldName(string columnName)
        {
            foreach (ExDataColumn col in dataTable.Columns)
            {
                if (String.Compare(col.ColumnName, columnName, true) == 0)
                {
                    return String.Format("[{0}. {1}]", col.ColumnName, col.Caption);
                }
            }
            return columnName;
        }

        /// <summary>
        /// Adds one input: a MergeFieldValue in mergeFieldList and a row in the editors panel, made
        /// of a 130-pixel label and a lookup editor whose EditValue is two-way bound to the value's
        /// Value.
        /// </summary>
        private void CreateItem(string value = null)
        {
            // добавляем значение
            var val = new MergeFieldValue { Value = value };
            mergeFieldList.Add(val);

            // рисуем котрол

            // панель с заголовком и полем ввода
            var panel = new Grid();

            panel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(130) });
            panel.ColumnDefinitions.Add(new ColumnDefinition());

            var htextBlock = new TextBlock
            {
                Text = "Константа или поле",
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(10, 7, 0, 0)
            };
            panel.Children.Add(htextBlock);

            // поле с выбором

            var edit = new VImportFieldsEdit()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(3, 4, 8, 0)
            };

            // добавляем у Грид
            edit.SetValue(Grid.ColumnProperty, 1);

            // The editor keeps the shared column list and table to fill its popup grid each time
            // it opens.
            edit.SetData(mergeColumnList, dataTable);

            var bind = new Binding("Value") { Source = val, Mode = BindingMode.TwoWay };
            edit.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bind);

            // The Tag carries the value and its label, so the handlers below can reach both from
            // the sender.
            edit.Tag = new object[] { val, htextBlock };

            edit.GotFocus += (s, e) =>
                {
                    var tg = (s as Control).Tag as object[];
                    var mrgField = tg[0] as MergeFieldValue;

                    // Focusing the last editor appends another empty input, so there is always a
                    // free input after the one being edited.
                    if (mergeFieldList.IndexOf(mrgField) == mergeFieldList.Count - 1)
                    {
                        CreateItem();
                    }

                    (tg[1] as TextBlock).FontWeight = FontWeights.Bold;
                };

            edit.LostFocus += (s, e) =>
                {
                    var tg = (s as Control).Tag as object[];
                    (tg[1] as TextBlock).FontWeight = FontWeights.Normal;
                };

            edit.KeyDown += (s, e) => FocusHelper.KeyDown(s, e);
            panel.Children.Add(edit);

            editors.Children.Add(panel);
        }

        /// <summary>
        /// Only changes to the Value property restart the preview; additions, removals and other
        /// property changes are ignored.
        /// </summary>
        void mergeFieldList_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                var name = e.PropertyDescriptor == null ? null : e.PropertyDescriptor.Name;
                if (name == "Value")
                {
                    RunTask();
                }
            }
        }

        /// <summary>
        /// Runs on a worker task. It evaluates expStr for up to ten rows with a valid key, starting
        /// at StartRowImport, and hands the text results to lbResult through the Dispatcher.
        /// </summary>
        private void ShowResults([NotNull] string expStr)
        {
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            if (expStr == null)
                throw new ArgumentNullException(nameof(expStr));

            if (isTaskinProgess)
                return;

            isTaskinProgess = true;
            wasChanges = false;
            try
            {
                var results = new List<String>();
                Expression expression = ExpressionFactory.CreateExpression(expStr);
                int calcCounter = 0;
                // StartRowImport counts from one, so a value of 3 starts at index 2; rows that
                // fail IsKeyValid are skipped and do not count toward the ten.
                for (int i = dataTable.StartRowImport - 1; i < dataTable.Rows.Count; i++)
                {
                    // Заполняем первые 10 строк для просмотра результата
                    DataRow row = dataTable.Rows[i];
                    if (!dataTable.IsKeyValid(row))
                        continue;
                    calcCounter++;
                    if (calcCounter > 10)
                        break;

                    // The expression reads row data through the "row" parameter, which is replaced
                    // for each row.
                    expression.Parameters["row"] = row;

                    object val;
                    try
                    {
                        val = expression.Evaluate();
                    }
                    catch (Exception ex)
                    {
                        // A row that fails to evaluate shows the expression's Error text, or the
                        // exception message, and the preview goes on with the next row.
                        val = expression.Error ?? ex.Message;
                    }
                    // A null result is shown as an empty line.
                    results.Add(val == null ? String.Empty : val.ToString());
                };


                // lbResult belongs to the UI thread, so its ItemsSource is set through
                // Dispatcher.Invoke.
                Dispatcher.Invoke(new Action(() => { lbResult.ItemsSource = results; }));
            }
            catch (Exception)
            { }
            finally
            {
                isTaskinProgess = false;
                // If RunTask was called during this run, one new run starts on the UI thread with
                // the current inputs.
                if (wasChanges)
                    Dispatcher.Invoke(new Action(RunTask));
            }
        }

        private void RunTask()
        {
            // While a preview is running, the request is only recorded; ShowResults picks it up
            // when it finishes.
            if (isTaskinProgess)
            {
                wasChanges = true;
                return;
            }

            // The string is built on the UI thread before the task starts, so the task works on a
            // fixed copy of the inputs.
            var exp = mergeFieldList.GetExpression();

            // An empty expression clears the results and starts no task.
            if (String.IsNullOrEmpty(exp))
            {
                lbResult.ItemsSource = null;
                return;
            }

            Task.Factory.StartNew(() =>
                {
                    ShowResults(exp);
                });
        }

        /// <summary>
        /// Returns the expression built from the current inputs, which is the same string the
        /// preview evaluates.
        /// </summary>
        public string GetExpression()
        {
            return mergeFieldList.GetExpression();
        }

        /// <summary>
        /// Set by OK and Cancel before closing; it stays false if the window is closed any other
        /// way.
        /// </summary>
        public bool IsOk { get; set; }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            IsOk = false;
            this.Close();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            IsOk = true;
            this.Close();
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);
        }

    }
}
