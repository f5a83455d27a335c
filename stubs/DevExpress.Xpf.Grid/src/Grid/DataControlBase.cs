// Stand-in for the DevExpress 12.2 WPF data controls (DataControlBase, GridControl): a WPF Control that holds its items
// source, columns, summaries and view and raises the events DALRETRO subscribes to. A row handle is the row's index in the
// items source list; rows and cell values are read back from that list. Nothing is drawn, sorted, grouped or filtered.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// The data-control side of the grid, kept over a plain list. GridControl and its
    /// DataControllerBase both resolve handles, rows and cell values through DataControlBase, which
    /// reads row properties by field name with TypeDescriptor. Setting View gives the view this
    /// control, and GetSelectedRows asks that view for its selected handles.
    /// </summary>
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew,
        KeepOld,
        RemoveOld
    }

    public enum MultiSelectMode
    {
        None,
        Row,
        Cell
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn this[string fieldName]
        {
            get
            {
                foreach (GridColumn column in this)
                    if (column.FieldName == fieldName)
                        return column;
                return null;
            }
        }

        /// <summary>
        /// This is empty here, so each add or removal between BeginUpdate and EndUpdate raises its
        /// collection change at once; the real collection holds updates back until EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }

    /// <summary>Gives rows by handle; the stand-in reads them from the control's items source.</summary>
    public class DataControllerBase
    {
        private readonly DataControlBase owner;

        internal DataControllerBase(DataControlBase owner)
        {
            this.owner = owner;
        }

        public object GetRow(int controllerRow) => owner.GetRow(controllerRow);

        public object GetRowValue(int controllerRow, string fieldName) => owner.GetCellValue(controllerRow, fieldName);

        /// <summary>Handle of the first row whose field holds the value, or the invalid handle.</summary>
        public int FindRowByValue(string fieldName, object value, OperationCompleted completed)
        {
            int found = DataControlBase.InvalidRowHandle;
            for (int handle = 0; handle < owner.VisibleRowCount; handle++)
            {
                if (Equals(owner.GetCellValue(handle, fieldName), value))
                {
                    found = handle;
                    break;
                }
            }
            completed?.Invoke(found);
            return found;
        }

        /// <summary>The distinct values of the field over the rows, in row order.</summary>
        public object[] GetUniqueColumnValues(string fieldName, int maxCount, bool includeFilteredOut, bool roundDataTime, OperationCompleted completed)
        {
            // includeFilteredOut and roundDataTime are ignored, and values are compared with
            // Equals as they are, whereas the real controller honors both flags.
            var values = new System.Collections.Generic.List<object>();
            for (int handle = 0; handle < owner.VisibleRowCount && (maxCount < 0 || values.Count < maxCount); handle++)
            {
                object value = owner.GetCellValue(handle, fieldName);
                if (!values.Contains(value))
                    values.Add(value);
            }
            object[] result = values.ToArray();
            completed?.Invoke(result);
            return result;
        }

        /// <summary>All rows; the stand-in neither filters nor sorts, so this is the items source list.</summary>
        public IList GetAllFilteredAndSortedRows()
        {
            var rows = new System.Collections.Generic.List<object>();
            for (int handle = 0; handle < owner.VisibleRowCount; handle++)
                rows.Add(owner.GetRow(handle));
            return rows;
        }

        public object GetRow(int controllerRow, OperationCompleted completed)
        {
            object row = owner.GetRow(controllerRow);
            completed?.Invoke(row);
            return row;
        }
    }

    public abstract class DataControlBase : Control, INotifyPropertyChanged
    {
        internal const int InvalidRowHandle = int.MinValue;

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase));
        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register(nameof(AutoGenerateColumns), typeof(AutoGenerateColumnsMode), typeof(DataControlBase));
        public static readonly DependencyProperty AutoPopulateColumnsProperty =
            DependencyProperty.Register(nameof(AutoPopulateColumns), typeof(bool), typeof(DataControlBase));
        /// <summary>
        /// FilterString and FilterCriteria are unrelated values here. The real control keeps the
        /// two in sync by parsing one into the other, and it filters rows by them.
        /// </summary>
        public static readonly DependencyProperty FilterStringProperty =
            DependencyProperty.Register(nameof(FilterString), typeof(string), typeof(DataControlBase));
        public static readonly DependencyProperty FilterCriteriaProperty =
            DependencyProperty.Register(nameof(FilterCriteria), typeof(CriteriaOperator), typeof(DataControlBase));
        public static readonly DependencyProperty IsFilterEnabledProperty =
            DependencyProperty.Register(nameof(IsFilterEnabled), typeof(bool), typeof(DataControlBase), new PropertyMetadata(true));
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register(nameof(SelectionMode), typeof(MultiSelectMode), typeof(DataControlBase));
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(DataControlBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        protected DataControlBase()
        {
            DataController = new DataControllerBase(this);
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public AutoGenerateColumnsMode AutoGenerateColumns { get => (AutoGenerateColumnsMode)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public bool AutoPopulateColumns { get => (bool)GetValue(AutoPopulateColumnsProperty); set => SetValue(AutoPopulateColumnsProperty, value); }
        public string FilterString { get => (string)GetValue(FilterStringProperty); set => SetValue(FilterStringProperty, value); }
        public CriteriaOperator FilterCriteria { get => (CriteriaOperator)GetValue(FilterCriteriaProperty); set => SetValue(FilterCriteriaProperty, value); }
        public bool IsFilterEnabled { get => (bool)GetValue(IsFilterEnabledProperty); set => SetValue(IsFilterEnabledProperty, value); }
        public MultiSelectMode SelectionMode { get => (MultiSelectMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public DataControllerBase DataController { get; }

        /// <summary>Rows of the items source, or null when it is not a list.</summary>
        protected IList Rows => ItemsSource as IList;

        /// <summary>
        /// A DataTable is an IListSource and not an IList, so it gives zero rows here, although the
        /// real grid binds it.
        /// </summary>
        public int VisibleRowCount => Rows?.Count ?? 0;

        public event PropertyChangedEventHandler PropertyChanged;
        public event RoutedEventHandler FilterChanged;

        public void BeginDataUpdate()
        {
        }

        public void EndDataUpdate()
        {
        }

        public void RefreshData()
        {
        }

        public void RefreshRow(int rowHandle)
        {
        }

        public bool IsValidRowHandle(int rowHandle) => Rows != null && rowHandle >= 0 && rowHandle < Rows.Count;

        public bool IsGroupRowHandle(int rowHandle) => rowHandle < 0 && rowHandle != InvalidRowHandle;

        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? Rows[rowHandle] : null;

        public object GetRowByListIndex(int listSourceRowIndex) => GetRow(listSourceRowIndex);

        /// <summary>The rows of the view's selected handles.</summary>
        public System.Collections.Generic.List<object> GetSelectedRows()
        {
            var rows = new System.Collections.Generic.List<object>();
            int[] handles = (this as GridControl)?.View?.GetSelectedRowHandles() ?? (this as TreeListControl)?.View?.GetSelectedRowHandles() ?? new int[0];
            foreach (int handle in handles)
                rows.Add(GetRow(handle));
            return rows;
        }

        public int GetRowHandleByListIndex(int listIndex) => IsValidRowHandle(listIndex) ? listIndex : InvalidRowHandle;

        public int GetListIndexByRowHandle(int rowHandle) => IsValidRowHandle(rowHandle) ? rowHandle : -1;

        public int GetRowHandleByVisibleIndex(int visibleIndex) => GetRowHandleByListIndex(visibleIndex);

        public int GetRowVisibleIndexByHandle(int rowHandle) => GetListIndexByRowHandle(rowHandle);

        public object GetCellValue(int rowHandle, ColumnBase column) => GetCellValue(rowHandle, column?.FieldName);

        public object GetCellValue(int rowHandle, string fieldName)
        {
            object row = GetRow(rowHandle);
            PropertyDescriptor property = row == null || fieldName == null ? null : TypeDescriptor.GetProperties(row)[fieldName];
            return property?.GetValue(row);
        }

        public void SetCellValue(int rowHandle, ColumnBase column, object value) => SetCellValue(rowHandle, column?.FieldName, value);

        public void SetCellValue(int rowHandle, string fieldName, object value)
        {
            object row = GetRow(rowHandle);
            PropertyDescriptor property = row == null || fieldName == null ? null : TypeDescriptor.GetProperties(row)[fieldName];
            if (property != null && !property.IsReadOnly)
                property.SetValue(row, value);
        }

        /// <summary>
        /// This returns only the value's ToString. EditSettings, display formats and
        /// CustomColumnDisplayText are not applied, as they are in the real control.
        /// </summary>
        public string GetCellDisplayText(int rowHandle, ColumnBase column) => GetCellValue(rowHandle, column)?.ToString();

        /// <summary>
        /// This clears only the column's AutoFilterValue. FilterCriteria keeps any condition on the
        /// column and FilterChanged is not raised, while the real call removes the column's
        /// condition from the grid filter.
        /// </summary>
        public void ClearColumnFilter(ColumnBase column)
        {
            if (column != null)
                column.AutoFilterValue = null;
        }

        protected void RaisePropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void RaiseFilterChanged() =>
            FilterChanged?.Invoke(this, new RoutedEventArgs());

        protected virtual void ApplyFilter(CriteriaOperator op)
        {
            FilterCriteria = op;
            RaiseFilterChanged();
        }
    }

    [ContentProperty(nameof(Columns))]
    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register(nameof(View), typeof(DataViewBase), typeof(GridControl), new PropertyMetadata(null, OnViewChanged));

        public DataViewBase View { get => (DataViewBase)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridSummaryItemCollection TotalSummary { get; } = new GridSummaryItemCollection();
        public ObservableCollection<GridSortInfo> SortInfo { get; } = new ObservableCollection<GridSortInfo>();

        public event CustomColumnSortEventHandler CustomColumnSort;
        public event CustomGroupDisplayTextEventHandler CustomGroupDisplayText;
        public event GridColumnDataEventHandler CustomUnboundColumnData;
        public event CustomSummaryEventHandler CustomSummary;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event RoutedEventHandler StartSorting;
        public event RoutedEventHandler EndSorting;

        public object GetFocusedRow() => View?.FocusedRow;

        public event DevExpress.Xpf.Grid.TreeList.RowFilterEventHandler CustomRowFilter;

        public void ExpandAllGroups()
        {
        }

        public void ClearSorting() => SortInfo.Clear();

        public void UpdateTotalSummary()
        {
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is DataViewBase view)
                view.DataControl = (DataControlBase)d;
        }
    }
}
