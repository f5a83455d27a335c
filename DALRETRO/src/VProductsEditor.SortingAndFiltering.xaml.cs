using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.XtraGrid;
using DALRETRO.AppServices;
using DALRETRO.CommonControls;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;

namespace DALRETRO
{
    public partial class VProductsEditor : UserControl
    {
        #region Properties

#if false // repeat: AllowCustomsSort stands in VProductsEditor.xaml.cs
        public bool AllowCustomsSort { get; set; }
#endif

        public bool AllowCustomRowFilter
        {
            get
            {
                return allowCustomRowFilter;
            }
            set
            {
                if (allowCustomRowFilter == value)
                    return;

                allowCustomRowFilter = value;
                // Unsubscribing first means the handler is attached at most once, however many
                // times the value is switched.
                grid.CustomRowFilter -= grid_CustomRowFilter;
                if (allowCustomRowFilter)
                    grid.CustomRowFilter += grid_CustomRowFilter;
            }
        }

        #endregion

        #region Focus and navigation

        private void GetFocusedPosition(out int rowOrder, out int columnIndex)
        {
            // int.MinValue means no focused row or column, or a row with no known order.
            rowOrder = int.MinValue;
            columnIndex = int.MinValue;

            Product product = grid.View.FocusedRow as Product;
            if (product != null && Products != null)
            {
                int index = Products.IndexOf(product);
                int order;
                if (index >= 0 && TryGetRowOrder(index, out order))
                    rowOrder = order;
            }

            ColumnBase focusedColumn = null;
            if (grid.View is TableView)
                focusedColumn = ((TableView)grid.View).FocusedColumn;
            else if (grid.View is TreeListView)
                focusedColumn = ((TreeListView)grid.View).FocusedColumn;

            if (focusedColumn != null)
                columnIndex = focusedColumn.VisibleIndex;
        }

        private bool FocusWarning(WarningTarget target)
        {
            if (grid.View is TableView)
            {
                TableView tableView = (TableView)grid.View;
                // In the table view, RowOrder is used directly as the row handle.
                int rowHandle = target.RowOrder;
                tableView.ClearSelection();
                tableView.FocusedColumn = target.Column;
                tableView.FocusedRowHandle = rowHandle;
                tableView.ScrollIntoView(rowHandle);
                tableView.SelectCell(rowHandle, target.Column);
                target.Column.BringIntoView();
                return true;
            }

            TreeListView treeListView = (TreeListView)grid.View;
            TreeListNode node = treeListView.GetNodeByContent(target.Product);
            if (node == null)
                return false;

            treeListView.ClearSelection();
            NavigateToNode(node, false);
            treeListView.SelectRange(node.RowHandle, node.RowHandle);
            treeListView.FocusedColumn = target.Column;
            target.Column.BringIntoView();
            return true;
        }

        public void NavigateToNode(TreeListNode node, bool isExpandChilds = false)
        {
            if (node == null)
                return;

            // Every ancestor is expanded before focusing, because a node inside a collapsed parent
            // has no visible row.
            for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                parent.IsExpanded = true;

            ((TreeListView)grid.View).FocusedNode = node;
            if (isExpandChilds)
                ExpandChilds(node);
        }

        private void ExpandChilds(TreeListNode node)
        {
            if (node == null)
                return;

            node.IsExpanded = true;
            foreach (TreeListNode child in node.Nodes)
                ExpandChilds(child);
        }

        #endregion

        #region Editors

        private void HeaderFXImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (grid.View is TableView)
            {
                TableViewHitInfo hitInfo = ((TableView)grid.View).CalcHitInfo((DependencyObject)e.OriginalSource);
                if (hitInfo == null || !hitInfo.InColumnHeader)
                    return;

                OpenFunctionEditor(hitInfo.Column);
                e.Handled = true;
                return;
            }

            if (grid.View is TreeListView)
            {
                TreeListViewHitInfo hitInfo = ((TreeListView)grid.View).CalcHitInfo((DependencyObject)e.OriginalSource);
                if (hitInfo == null || !hitInfo.InColumnHeader)
                    return;

                OpenFunctionEditor((GridColumn)hitInfo.Column);
                e.Handled = true;
            }
        }

        private void RestrictionSignEditor_RestrictionSignChanged(object sender, EventArgs e)
        {
            if (grid.View is TableView)
                ((TableView)grid.View).CloseEditor();
        }

        private void LookUpEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.View is TableView)
                ((TableView)grid.View).PostEditor();
        }

        private void VTransportMark_Loaded(object sender, RoutedEventArgs e)
        {
            ((VTransportMarkEdit)sender).ItemsSource = formatDTCatalogsManager.TransportMarks;
        }

        #endregion

        #region Sorting

        private void grid_StartSorting(object sender, RoutedEventArgs e)
        {
            if (AllowCustomsSort)
                RefreshDictSourceIndexRowHandle();

            // The question is asked only when a column header was clicked, and never while this
            // handler is already rolling back the sort. Clearing and refilling SortInfo below
            // raises sorting again, and isSorting stops that from opening the dialog a second
            // time.
            if (isSorting || !isColumnHeaderClick)
                return;

            // Custom comparison is turned off while the user answers. EndSorting turns it back on
            // only when this run has finished.
            grid.CustomColumnSort -= Grid_CustomColumnSort;
            isSorting = true;

            if (grid.SortInfo != null && grid.SortInfo.Count > 0)
            {
                MessageBoxResult answer = DXMessageBox.Show(WindowHelper.GetWindow(this), "Выполнить сортировку?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // On "No" the previous sort is put back from prevSortInfoList. That list is filled
                // in EndSorting after every sort that completes.
                if (answer == MessageBoxResult.No)
                {
                    grid.SortInfo.Clear();
                    foreach (GridSortInfo sortInfo in prevSortInfoList)
                        grid.SortInfo.Add(sortInfo);
                }
                else if (AllowCustomsSort)
                {
                    foreach (GridSortInfo sortInfo in grid.SortInfo)
                    {
                        GridColumn column = grid.Columns.FirstOrDefault(c => c.FieldName == sortInfo.FieldName);
                        // On "Yes" the chosen columns go back to ordinary value sorting.
                        // EndSorting then switches them to Custom again, so the sort just
                        // confirmed becomes the order that later sorts keep.
                        if (column != null)
                            column.SortMode = ColumnSortMode.Default;
                    }
                }
            }

            isSorting = false;
            isColumnHeaderClick = false;
        }

        private void RefreshDictSourceIndexRowHandle()
        {
            dictSourceIndexRowHandle.Clear();
            if (Products == null)
                return;

            int count = Products.Count;
            for (int listIndex = 0; listIndex < count; listIndex++)
            {
                int rowHandle = grid.GetRowHandleByListIndex(listIndex);
                // A list row with no valid handle, for example one hidden by the filter, gets one
                // past the largest handle seen so far, which places it after the visible rows.
                // With handles 0, 1 and 2 already stored, the next invalid one gets 3. If the very
                // first row is invalid, it keeps the invalid handle as it is.
                if (!grid.IsValidRowHandle(rowHandle) && dictSourceIndexRowHandle.Count > 0)
                    rowHandle = dictSourceIndexRowHandle.Values.Max() + 1;

                dictSourceIndexRowHandle.Add(listIndex, rowHandle);
            }
        }

        private void grid_EndSorting(object sender, RoutedEventArgs e)
        {
            // isSorting is set only inside StartSorting, so sorts that StartSorting causes itself
            // are not recorded as the previous sort.
            if (isSorting)
                return;

            if (grid.View is TreeListView)
                return;

            // The -= in StartSorting goes before this +=, so the handler is attached at most once
            // for each sort.
            if (AllowCustomsSort)
                grid.CustomColumnSort += Grid_CustomColumnSort;

            prevSortInfoList.Clear();
            foreach (GridSortInfo item in grid.SortInfo)
            {
                // A fresh copy is stored, not the live GridSortInfo, so that clearing
                // grid.SortInfo later does not empty the saved list that StartSorting restores on
                // "No".
                prevSortInfoList.Add(new GridSortInfo(item.FieldName, item.SortOrder) { SortIndex = item.SortIndex });

                if (AllowCustomsSort)
                {
                    GridColumn column = grid.Columns.FirstOrDefault(c => c.FieldName == item.FieldName);
                    if (column != null)
                        column.SortMode = ColumnSortMode.Custom;
                }
            }

            if (AllowCustomsSort && isNeedRefreshData)
            {
                isNeedRefreshData = false;
                grid.RefreshData();
            }
        }

        private void Grid_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if (!(grid.View is TableView))
                return;

            if (e.Column.SortMode != ColumnSortMode.Custom)
                return;

            int firstHandle, secondHandle;
            // Comparing the stored row handles keeps the order the rows had before sorting,
            // instead of the order of the column values. So a custom-sorted column keeps its
            // earlier arrangement. Rows that are missing from the map always go last in ascending
            // order and first in descending order.
            if (dictSourceIndexRowHandle.TryGetValue(e.ListSourceRowIndex1, out firstHandle)
                && dictSourceIndexRowHandle.TryGetValue(e.ListSourceRowIndex2, out secondHandle))
            {
                e.Result = e.SortOrder == ColumnSortOrder.Ascending ? firstHandle.CompareTo(secondHandle) : secondHandle.CompareTo(firstHandle);
                e.Handled = true;
                return;
            }

            e.Result = e.SortOrder == ColumnSortOrder.Ascending ? 1 : -1;
            e.Handled = true;
        }

        #endregion

        #region Filtering

        private void grid_FilterChanged(object sender, RoutedEventArgs e)
        {
            if (isFilterChanging)
                return;

            isFilterChanging = true;
            try
            {
                string filter = grid.FilterString;
                if (filter != null)
                {
                    // An "In ('')" condition is widened so it also matches null cells.
                    // isFilterChanging stops the new FilterString from being handled here a second
                    // time.
                    filter = filter.Replace("In ('')", "in ('', ?)");
                    if (grid.FilterString != filter)
                        grid.FilterString = filter;
                }
            }
            finally
            {
                isFilterChanging = false;
            }

            // The visible rows are recorded after the filter is applied, and BeforeApplyFilter
            // clears them before the next pass. CustomRowFilter then only shows rows from that
            // set. An empty set makes no change to the filter.
            if (AllowCustomRowFilter)
                FillFilteredRows();
        }

        private void FillFilteredRows()
        {
            for (int visibleIndex = 0; visibleIndex < grid.VisibleRowCount; visibleIndex++)
            {
                object row = grid.GetRow(grid.GetRowHandleByVisibleIndex(visibleIndex));
                filteredRows.Add(row);
            }
        }

        public void UpdateFilterWarnings()
        {
            GridColumn warningColumn = grid.Columns.FirstOrDefault(c => c.FieldName == "IsWarning");
            if (warningColumn == null)
                return;

            if (errorsNavigator.IsFiltered)
                warningColumn.AutoFilterValue = true;
            else
                warningColumn.AutoFilterValue = null;
        }

        private void grid_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            if (filteredRows.Count > 0)
            {
                object row = grid.GetRowByListIndex(e.ListSourceRowIndex);
                e.Visible = filteredRows.Contains(row);
                e.Handled = true;
            }
        }

        private void grid_BeforeApplyFilter(object sender, EventArgs e)
        {
            filteredRows.Clear();
        }

        #endregion

        #region Additional expenses columns

        private void CreateAddExpensesColumns()
        {
            FormatDt document = (FormatDt)formatDTCatalogsManager.Document;

            // BeginInit and EndInit group the removal and re-adding of columns into one layout
            // pass. The finally block makes sure EndInit runs even if building a column throws.
            grid.BeginInit();
            try
            {
                // Extra cost columns are found by their "clm" + property-name prefix, which
                // SetParamAddExpensesColumn gives them. Removing them first stops duplicates when
                // the columns are rebuilt.
                List<GridColumn> oldColumns = grid.Columns
                    .Where(c => c.Name != null && c.Name.StartsWith("clmAdditionalExpenses"))
                    .ToList();
                foreach (GridColumn oldColumn in oldColumns)
                    grid.Columns.Remove(oldColumn);

                // visibleFlags[i] and parameters[i] must stay in the same order, because entry i
                // of one refers to entry i of the other.
                bool[] visibleFlags =
                {
                    document.VisibleAddExpenses1,
                    document.VisibleAddExpenses2,
                    document.VisibleAddExpenses3,
                    document.VisibleAddExpenses4,
                    document.VisibleAddExpenses5,
                    document.VisibleAddExpenses6,
                    document.VisibleAddExpenses7,
                    document.VisibleAddExpenses8,
                    document.VisibleAddExpenses9,
                    document.VisibleAddExpenses10
                };
                ParameterType[] parameters =
                {
                    ParameterType.AddExpenses1,
                    ParameterType.AddExpenses2,
                    ParameterType.AddExpenses3,
                    ParameterType.AddExpenses4,
                    ParameterType.AddExpenses5,
                    ParameterType.AddExpenses6,
                    ParameterType.AddExpenses7,
                    ParameterType.AddExpenses8,
                    ParameterType.AddExpenses9,
                    ParameterType.AddExpenses10
                };

                for (int i = 0; i < parameters.Length; i++)
                {
                    if (visibleFlags[i])
                        AddAddExpensesColumn(document, parameters[i]);
                }
            }
            finally
            {
                grid.EndInit();
            }
        }

        public GridColumn AddAddExpensesColumn(FormatDt document, ParameterType parameter)
        {
            GridColumn column = new GridColumn();
            SetParamAddExpensesColumn(document, column, parameter);
            grid.Columns.Add(column);

            string propertyName = Context.GetAddExpensesPropertyName(parameter);
            // Any earlier summary for this field is removed, so that adding the column again
            // leaves exactly one custom total.
            GridSummaryItem existingSummary = grid.TotalSummary.FirstOrDefault(s => s.FieldName == propertyName);
            if (existingSummary != null)
                grid.TotalSummary.Remove(existingSummary);

            grid.TotalSummary.Add(SummaryItemType.Custom, propertyName);
            return column;
        }

        private void SetParamAddExpensesColumn(FormatDt document, GridColumn column, ParameterType parameter)
        {
            string propertyName = Context.GetAddExpensesPropertyName(parameter);
            string titlePropertyName = Context.GetAddExpensesPropertyTitle(parameter);
            SetParamAddExpensesColumn(document, column, propertyName, titlePropertyName);
        }

        private void SetParamAddExpensesColumn(FormatDt document, GridColumn column, string propertyName, string titlePropertyName)
        {
            column.Name = "clm" + propertyName;
            column.FieldName = propertyName;
            column.HeaderTemplate = (DataTemplate)grid.FindResource("columnAddExpensesHeaderTemplate");
            column.SetBinding(ColumnBase.HeaderProperty, new Binding(titlePropertyName) { Source = document });
            column.CellTemplate = CreateAddExpensesEditTemplate(propertyName, 2);

            // Hiding one of these columns, for example from the column chooser, removes it and
            // clears its values in the document. A handler is added each time a column is set up
            // and is never removed in the code shown.
            DependencyPropertyDescriptor
                .FromProperty(ColumnBase.VisibleProperty, typeof(GridColumn))
                .AddValueChanged(column, OnColumnVisibleChanged);
        }

        private void OnColumnVisibleChanged(object sender, EventArgs e)
        {
            GridColumn column = sender as GridColumn;
            if (!column.Visible)
            {
                FormatDt document = (FormatDt)formatDTCatalogsManager.Document;
                RemoveColumnAddExpenses(column, document);
            }
        }

        private void RemoveColumnAddExpenses(GridColumn column, FormatDt document)
        {
            Cursor = Cursors.Wait;
            // Pending messages are processed so the wait cursor is drawn before the slow clearing
            // starts.
            ThreadUtils.ProcessMessage();
            grid.Columns.Remove(column);

            // Clearing values inside BeginDataUpdate and EndDataUpdate stops the grid from
            // redrawing for each change. The cursor is restored even if the clearing fails.
            grid.BeginDataUpdate();
            try
            {
                Context.ClearAddExpences(column.FieldName, document);
            }
            finally
            {
                grid.EndDataUpdate();
                Cursor = Cursors.Arrow;
            }

            grid.RefreshData();
        }

        private DataTemplate CreateAddExpensesEditTemplate(string property, int maxDecimalCount)
        {
            // Braces are doubled so that string.Format keeps the binding braces. {0} is the
            // property path and {1} is the decimal count.
            string templateXaml = string.Format(
                "<DataTemplate>\r\n" +
                "                <Grid>\r\n" +
                "                    <common:VNumericEdit x:Name=\"PART_Editor\" NumericValue=\"{{Binding Path=RowData.Row.{0}}}\" MaxLength=\"31\" MaxDecimalCount=\"{1}\" AllowNullInput=\"True\"/>\r\n" +
                "                </Grid>\r\n" +
                "            </DataTemplate>",
                property, maxDecimalCount);

            ParserContext context = new ParserContext();
            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            // The XAML is parsed at runtime, so every prefix it uses, including "common" for
            // VNumericEdit, has to be mapped here.
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("common", "clr-namespace:DALRETRO.CommonControls;assembly=DALRETRO");

            return (DataTemplate)XamlReader.Parse(templateXaml, context);
        }

        #endregion
    }
}
