// Stand-in for the DevExpress 12.2 WPF grid event arguments and handlers that DALRETRO's handlers take:
// they carry the values the raiser puts in and what the handler sets back.
using System;
using System.Windows;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Delegates and argument types for the grid's events. Each argument holds what its constructor
    /// was given, and handlers write results back through Value, DisplayText, Result or Handled.
    /// </summary>
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);
    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public delegate void FilterPopupEventHandler(object sender, FilterPopupEventArgs e);
    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
    public delegate void CustomGroupDisplayTextEventHandler(object sender, CustomGroupDisplayTextEventArgs e);
    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);
    public delegate void PastingFromClipboardEventHandler(object sender, PastingFromClipboardEventArgs e);
    public delegate void ColumnHeaderClickEventHandler(object sender, ColumnHeaderClickEventArgs e);

    public class ColumnHeaderClickEventArgs : RoutedEventArgs
    {
        public ColumnHeaderClickEventArgs(ColumnBase column)
        {
            Column = column;
        }

        public ColumnBase Column { get; }
    }

    public enum GridMenuType
    {
        Column,
        TotalSummary,
        GroupPanel,
        RowCell,
        GroupSummary
    }

    public class FocusedRowChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowChangedEventArgs(DataViewBase source, object oldRow, object newRow)
        {
            Source = source;
            OldRow = oldRow;
            NewRow = newRow;
        }

        public new DataViewBase Source { get; }
        public object OldRow { get; }
        public object NewRow { get; }
    }

    public class FocusedColumnChangedEventArgs : RoutedEventArgs
    {
        public FocusedColumnChangedEventArgs(DataViewBase source, ColumnBase oldColumn, ColumnBase newColumn)
        {
            Source = source;
            OldColumn = oldColumn;
            NewColumn = newColumn;
        }

        public new DataViewBase Source { get; }
        public ColumnBase OldColumn { get; }
        public ColumnBase NewColumn { get; }
    }

    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class CellValueEventArgs : RoutedEventArgs
    {
        public CellValueEventArgs(object row, int rowHandle, GridColumn column, object value)
        {
            Row = row;
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public object Row { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; set; }
    }

    public class CellValueChangedEventArgs : CellValueEventArgs
    {
        public CellValueChangedEventArgs(object row, int rowHandle, GridColumn column, object value, object oldValue)
            : base(row, rowHandle, column, value)
        {
            OldValue = oldValue;
        }

        public object OldValue { get; }
    }

    public class FilterPopupEventArgs : RoutedEventArgs
    {
        public FilterPopupEventArgs(GridColumn column, DevExpress.Xpf.Editors.ComboBoxEdit comboBoxEdit)
        {
            Column = column;
            ComboBoxEdit = comboBoxEdit;
        }

        public GridColumn Column { get; }
        public DevExpress.Xpf.Editors.ComboBoxEdit ComboBoxEdit { get; }
    }

    public class GridMenuInfo
    {
        public GridMenuInfo(ColumnBase column)
        {
            Column = column;
        }

        public ColumnBase Column { get; }
    }

    public class GridMenuEventArgs : RoutedEventArgs
    {
        public GridMenuEventArgs(GridMenuType menuType, GridMenuInfo menuInfo)
        {
            MenuType = menuType;
            MenuInfo = menuInfo;
        }

        public GridMenuType MenuType { get; }
        public GridMenuInfo MenuInfo { get; }
    }

    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, int listSourceRowIndex1, int listSourceRowIndex2, object value1, object value2, ColumnSortOrder sortOrder)
        {
            Column = column;
            ListSourceRowIndex1 = listSourceRowIndex1;
            ListSourceRowIndex2 = listSourceRowIndex2;
            Value1 = value1;
            Value2 = value2;
            SortOrder = sortOrder;
        }

        public GridColumn Column { get; }
        public int ListSourceRowIndex1 { get; }
        public int ListSourceRowIndex2 { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public ColumnSortOrder SortOrder { get; }
        public int? Result { get; set; }
        public bool Handled { get; set; }
    }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, int rowHandle, object row, object value, string displayText)
        {
            Column = column;
            RowHandle = rowHandle;
            Row = row;
            Value = value;
            DisplayText = displayText;
        }

        public GridColumn Column { get; }
        public int RowHandle { get; }
        public object Row { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public class CustomGroupDisplayTextEventArgs : CustomColumnDisplayTextEventArgs
    {
        public CustomGroupDisplayTextEventArgs(GridColumn column, int rowHandle, object row, object value, string displayText)
            : base(column, rowHandle, row, value, displayText)
        {
        }
    }

    public class GridColumnDataEventArgs : EventArgs
    {
        private readonly Func<string, object> getListSourceFieldValue;

        public GridColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object value, bool isGetData, Func<string, object> getListSourceFieldValue)
        {
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            Value = value;
            IsGetData = isGetData;
            this.getListSourceFieldValue = getListSourceFieldValue;
        }

        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Value { get; set; }
        public bool IsGetData { get; }

        /// <summary>
        /// When the raiser passes no lookup, this gives null for every field. The real argument
        /// reads the field from the bound list row.
        /// </summary>
        public object GetListSourceFieldValue(string fieldName) => getListSourceFieldValue?.Invoke(fieldName);
    }

    public class PastingFromClipboardEventArgs : RoutedEventArgs
    {
    }
}
