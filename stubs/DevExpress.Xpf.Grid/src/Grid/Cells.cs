// Stand-in for the DevExpress 12.2 WPF grid's cell, row, hit-test, summary and selection types that DALRETRO reads:
// plain holders of the values they are made with.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    public enum TableViewHitTest
    {
        None,
        Row,
        RowCell,
        Indicator,
        ExpandButton,
        GroupRow,
        GroupRowButton,
        Header,
        HeaderPanel,
        ColumnPanel,
        ColumnFilterButton,
        AutoFilterRow,
        FilterRow,
        FixedNoneDataArea,
        Scrollbar
    }

    /// <summary>What lies under a point of a table view.</summary>
    public class TableViewHitInfo
    {
        public TableViewHitTest HitTest { get; set; }
        public int RowHandle { get; set; } = DataControlBase.InvalidRowHandle;
        public GridColumn Column { get; set; }
        public bool InColumnHeader => HitTest == TableViewHitTest.Header || HitTest == TableViewHitTest.ColumnFilterButton;
        public bool InRowCell => HitTest == TableViewHitTest.RowCell;
    }

    /// <summary>A selected cell of a table view.</summary>
    public class GridCell
    {
        public GridCell(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
    }

    public class SelectedRowsCollection : ReadOnlyCollection<object>
    {
        public SelectedRowsCollection(IEnumerable<object> rows) : base(new List<object>(rows))
        {
        }
    }

    /// <summary>A row handle inside row data.</summary>
    public class RowHandle
    {
        public RowHandle(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }

    /// <summary>What a row's cells bind to (Row, RowHandle).</summary>
    public class RowData : DependencyObject
    {
        public object Row { get; set; }
        public RowHandle RowHandle { get; set; }
    }

    public class RowTypeDescriptor
    {
        public RowHandle RowHandle { get; set; }
    }

    /// <summary>The data context of a grid cell and of a cell's in-place editor.</summary>
    public class GridColumnData : DependencyObject
    {
        public ColumnBase Column { get; set; }
        public object Value { get; set; }
        public object Data { get; set; }
    }

    public class GridCellData : GridColumnData
    {
        public RowData RowData { get; set; }
        public DataViewBase View { get; set; }
    }

    public class EditGridCellData : GridCellData
    {
    }

    public class CellEditor : ContentControl
    {
    }

    public class GridCellContentPresenter : ContentPresenter
    {
        public FrameworkElement Element { get; set; }
    }

    /// <summary>An item of the auto-filter drop-down list.</summary>
    public class CustomComboBoxItem
    {
        public object DisplayValue { get; set; }
        public object EditValue { get; set; }
    }

    public class GridSortInfo
    {
        public GridSortInfo(string fieldName, ColumnSortOrder sortOrder)
        {
            FieldName = fieldName;
            SortOrder = sortOrder;
        }

        public string FieldName { get; }
        public ColumnSortOrder SortOrder { get; }
        public int SortIndex { get; set; } = -1;
    }

    public class SummaryItemBase : DependencyObject
    {
        public string FieldName { get; set; }
        public SummaryItemType SummaryType { get; set; }
        public string DisplayFormat { get; set; }
        public object Tag { get; set; }
    }

    public class GridSummaryItem : SummaryItemBase
    {
    }

    public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem>
    {
        public GridSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            var item = new GridSummaryItem { SummaryType = summaryType, FieldName = fieldName };
            Add(item);
            return item;
        }
    }
}
