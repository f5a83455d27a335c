// Stand-in for the DevExpress 12.2 WPF grid views (DataViewBase, GridViewBase, TableView) and their enums: they hold the
// options, focus and selection that callers set, raise the events DALRETRO subscribes to, and draw nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Grid
{
    public enum GridViewNavigationStyle
    {
        None,
        Row,
        Cell
    }

    public enum ShowSearchPanelMode
    {
        Default,
        Always,
        Never,
        HotKey,
        HasFilteredResult
    }

    public enum ShowFilterPanelMode
    {
        Default,
        ShowAlways,
        Never
    }

    public enum TableViewSelectMode
    {
        None,
        Row,
        Cell
    }

    public class DataViewBase : Control
    {
        public static readonly DependencyProperty AllowEditingProperty =
            DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowSortingProperty =
            DependencyProperty.Register(nameof(AllowSorting), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowPerPixelScrollingProperty =
            DependencyProperty.Register(nameof(AllowPerPixelScrolling), typeof(bool), typeof(DataViewBase));
        public static readonly DependencyProperty AllowColumnFilteringProperty =
            DependencyProperty.Register(nameof(AllowColumnFiltering), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowFilterEditorProperty =
            DependencyProperty.Register(nameof(AllowFilterEditor), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowColumnMovingProperty =
            DependencyProperty.Register(nameof(AllowColumnMoving), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowFixedColumnMenuProperty =
            DependencyProperty.Register(nameof(AllowFixedColumnMenu), typeof(bool), typeof(DataViewBase));
        public static readonly DependencyProperty AllowHorizontalScrollingVirtualizationProperty =
            DependencyProperty.Register(nameof(AllowHorizontalScrollingVirtualization), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty IsColumnMenuEnabledProperty =
            DependencyProperty.Register(nameof(IsColumnMenuEnabled), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty ClipboardCopyAllowedProperty =
            DependencyProperty.Register(nameof(ClipboardCopyAllowed), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty ClipboardCopyWithHeadersProperty =
            DependencyProperty.Register(nameof(ClipboardCopyWithHeaders), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty NavigationStyleProperty =
            DependencyProperty.Register(nameof(NavigationStyle), typeof(GridViewNavigationStyle), typeof(DataViewBase), new PropertyMetadata(GridViewNavigationStyle.Cell));
        public static readonly DependencyProperty ShowSearchPanelModeProperty =
            DependencyProperty.Register(nameof(ShowSearchPanelMode), typeof(ShowSearchPanelMode), typeof(DataViewBase));
        public static readonly DependencyProperty ShowFilterPanelModeProperty =
            DependencyProperty.Register(nameof(ShowFilterPanelMode), typeof(ShowFilterPanelMode), typeof(DataViewBase));
        public static readonly DependencyProperty SearchSeparatorProperty =
            DependencyProperty.Register(nameof(SearchSeparator), typeof(string), typeof(DataViewBase));
        public static readonly DependencyProperty SelectionColorProperty =
            DependencyProperty.Register(nameof(SelectionColor), typeof(Brush), typeof(DataViewBase));
        public static readonly DependencyProperty HighlightItemOnHoverProperty =
            DependencyProperty.Register(nameof(HighlightItemOnHover), typeof(bool), typeof(DataViewBase));
        public static readonly DependencyProperty ShowTotalSummaryProperty =
            DependencyProperty.Register(nameof(ShowTotalSummary), typeof(bool), typeof(DataViewBase));
        public static readonly DependencyProperty TotalSummaryContentStyleProperty =
            DependencyProperty.Register(nameof(TotalSummaryContentStyle), typeof(Style), typeof(DataViewBase));
        public static readonly DependencyProperty TotalSummaryItemTemplateProperty =
            DependencyProperty.Register(nameof(TotalSummaryItemTemplate), typeof(DataTemplate), typeof(DataViewBase));
        public static readonly DependencyProperty DataRowTemplateSelectorProperty =
            DependencyProperty.Register(nameof(DataRowTemplateSelector), typeof(DataTemplateSelector), typeof(DataViewBase));
        public static readonly DependencyProperty ShowFocusedRectangleProperty =
            DependencyProperty.Register(nameof(ShowFocusedRectangle), typeof(bool), typeof(DataViewBase));
        public static readonly DependencyProperty ShowIndicatorProperty =
            DependencyProperty.Register(nameof(ShowIndicator), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty MultiSelectModeProperty =
            DependencyProperty.Register(nameof(MultiSelectMode), typeof(TableViewSelectMode), typeof(DataViewBase));
        public static readonly DependencyProperty CellStyleProperty =
            DependencyProperty.Register(nameof(CellStyle), typeof(Style), typeof(DataViewBase));
        public static readonly DependencyProperty RowStyleProperty =
            DependencyProperty.Register(nameof(RowStyle), typeof(Style), typeof(DataViewBase));
        public static readonly DependencyProperty FocusedRowProperty =
            DependencyProperty.Register(nameof(FocusedRow), typeof(object), typeof(DataViewBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFocusedRowChanged));
        /// <summary>
        /// No change callback is registered, so setting the handle, as MoveFocusedRow does, leaves
        /// FocusedRow as it was and raises no FocusedRowChanged; in DevExpress the focused row
        /// handle and FocusedRow stay in step, and moving the focus raises that event.
        /// </summary>
        public static readonly DependencyProperty FocusedRowHandleProperty =
            DependencyProperty.Register(nameof(FocusedRowHandle), typeof(int), typeof(DataViewBase),
                new FrameworkPropertyMetadata(DataControlBase.InvalidRowHandle, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty FocusedColumnProperty =
            DependencyProperty.Register(nameof(FocusedColumn), typeof(GridColumn), typeof(DataViewBase),
                new PropertyMetadata(null, OnFocusedColumnChanged));

        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public bool AllowSorting { get => (bool)GetValue(AllowSortingProperty); set => SetValue(AllowSortingProperty, value); }
        public bool AllowPerPixelScrolling { get => (bool)GetValue(AllowPerPixelScrollingProperty); set => SetValue(AllowPerPixelScrollingProperty, value); }
        public bool AllowColumnFiltering { get => (bool)GetValue(AllowColumnFilteringProperty); set => SetValue(AllowColumnFilteringProperty, value); }
        public bool AllowFilterEditor { get => (bool)GetValue(AllowFilterEditorProperty); set => SetValue(AllowFilterEditorProperty, value); }
        public bool AllowColumnMoving { get => (bool)GetValue(AllowColumnMovingProperty); set => SetValue(AllowColumnMovingProperty, value); }
        public bool AllowFixedColumnMenu { get => (bool)GetValue(AllowFixedColumnMenuProperty); set => SetValue(AllowFixedColumnMenuProperty, value); }
        public bool AllowHorizontalScrollingVirtualization { get => (bool)GetValue(AllowHorizontalScrollingVirtualizationProperty); set => SetValue(AllowHorizontalScrollingVirtualizationProperty, value); }
        public bool IsColumnMenuEnabled { get => (bool)GetValue(IsColumnMenuEnabledProperty); set => SetValue(IsColumnMenuEnabledProperty, value); }
        public bool ClipboardCopyAllowed { get => (bool)GetValue(ClipboardCopyAllowedProperty); set => SetValue(ClipboardCopyAllowedProperty, value); }
        public bool ClipboardCopyWithHeaders { get => (bool)GetValue(ClipboardCopyWithHeadersProperty); set => SetValue(ClipboardCopyWithHeadersProperty, value); }
        public GridViewNavigationStyle NavigationStyle { get => (GridViewNavigationStyle)GetValue(NavigationStyleProperty); set => SetValue(NavigationStyleProperty, value); }
        public ShowSearchPanelMode ShowSearchPanelMode { get => (ShowSearchPanelMode)GetValue(ShowSearchPanelModeProperty); set => SetValue(ShowSearchPanelModeProperty, value); }
        public ShowFilterPanelMode ShowFilterPanelMode { get => (ShowFilterPanelMode)GetValue(ShowFilterPanelModeProperty); set => SetValue(ShowFilterPanelModeProperty, value); }
        public string SearchSeparator { get => (string)GetValue(SearchSeparatorProperty); set => SetValue(SearchSeparatorProperty, value); }
        public Brush SelectionColor { get => (Brush)GetValue(SelectionColorProperty); set => SetValue(SelectionColorProperty, value); }
        public bool HighlightItemOnHover { get => (bool)GetValue(HighlightItemOnHoverProperty); set => SetValue(HighlightItemOnHoverProperty, value); }
        public bool ShowTotalSummary { get => (bool)GetValue(ShowTotalSummaryProperty); set => SetValue(ShowTotalSummaryProperty, value); }
        public Style TotalSummaryContentStyle { get => (Style)GetValue(TotalSummaryContentStyleProperty); set => SetValue(TotalSummaryContentStyleProperty, value); }
        public DataTemplate TotalSummaryItemTemplate { get => (DataTemplate)GetValue(TotalSummaryItemTemplateProperty); set => SetValue(TotalSummaryItemTemplateProperty, value); }
        public DataTemplateSelector DataRowTemplateSelector { get => (DataTemplateSelector)GetValue(DataRowTemplateSelectorProperty); set => SetValue(DataRowTemplateSelectorProperty, value); }
        public bool ShowFocusedRectangle { get => (bool)GetValue(ShowFocusedRectangleProperty); set => SetValue(ShowFocusedRectangleProperty, value); }
        public bool ShowIndicator { get => (bool)GetValue(ShowIndicatorProperty); set => SetValue(ShowIndicatorProperty, value); }
        public TableViewSelectMode MultiSelectMode { get => (TableViewSelectMode)GetValue(MultiSelectModeProperty); set => SetValue(MultiSelectModeProperty, value); }
        public Style CellStyle { get => (Style)GetValue(CellStyleProperty); set => SetValue(CellStyleProperty, value); }
        public Style RowStyle { get => (Style)GetValue(RowStyleProperty); set => SetValue(RowStyleProperty, value); }
        public object FocusedRow { get => GetValue(FocusedRowProperty); set => SetValue(FocusedRowProperty, value); }
        public int FocusedRowHandle { get => (int)GetValue(FocusedRowHandleProperty); set => SetValue(FocusedRowHandleProperty, value); }
        public GridColumn FocusedColumn { get => (GridColumn)GetValue(FocusedColumnProperty); set => SetValue(FocusedColumnProperty, value); }

        /// <summary>The grid or tree list that shows this view.</summary>
        public DataControlBase DataControl { get; internal set; }

        public BarItemActionCollection ColumnMenuCustomizations { get; } = new BarItemActionCollection();

        /// <summary>Handles of the selected rows, in selection order.</summary>
        protected List<int> SelectedHandles { get; } = new List<int>();

        /// <summary>
        /// Of the events declared in this file, only FocusedRowChanged and FocusedColumnChanged are
        /// ever raised, from the two property callbacks at the end of this class; DevExpress raises
        /// the others on the matching user action, such as a header click, a paste or an edited
        /// cell.
        /// </summary>
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event FilterPopupEventHandler ShowFilterPopup;
        public event GridMenuEventHandler ShowGridMenu;
        public event ColumnHeaderClickEventHandler ColumnHeaderClick;
        public event PastingFromClipboardEventHandler PastingFromClipboard;

        /// <summary>The in-place editor open in the focused cell; the stand-in opens none.</summary>
        public DevExpress.Xpf.Editors.BaseEdit ActiveEditor { get; protected set; }

        /// <summary>
        /// Empty in this stub, unlike DevExpress, which opens the in-place editor of the focused
        /// cell.
        /// </summary>
        public void ShowEditor()
        {
        }

        /// <summary>
        /// Empty, so nothing scrolls; DevExpress shifts the horizontal scroll position by the given
        /// offset.
        /// </summary>
        public void ChangeHorizontalScrollOffsetBy(double offset)
        {
        }

        /// <summary>
        /// BeginSelection and EndSelection are both empty here, because this stub raises no
        /// selection events and so has nothing to hold back; in DevExpress, selection notifications
        /// are held back between the two calls.
        /// </summary>
        public void BeginSelection()
        {
        }

        public void EndSelection()
        {
        }

        /// <summary>
        /// Selection here is only a list of handles, so SelectRow and ClearSelection raise no
        /// SelectionChanged, while DevExpress raises it whenever the selection changes.
        /// </summary>
        public virtual void ClearSelection() => SelectedHandles.Clear();

        public void SelectRow(int rowHandle)
        {
            if (!SelectedHandles.Contains(rowHandle))
                SelectedHandles.Add(rowHandle);
        }

        public int[] GetSelectedRowHandles() => SelectedHandles.ToArray();

        public void MoveFocusedRow(int rowHandle) => FocusedRowHandle = rowHandle;

        /// <summary>
        /// Both ScrollIntoView overloads are empty in this stub; DevExpress scrolls the view until
        /// the given row is in sight.
        /// </summary>
        public void ScrollIntoView(int rowHandle)
        {
        }

        public void ScrollIntoView(object row)
        {
        }

        public void CloseEditor()
        {
        }

        public void PostEditor()
        {
        }

        /// <summary>
        /// Always true in this stub; DevExpress returns false when the pending edit fails
        /// validation and so is not committed.
        /// </summary>
        public bool CommitEditing() => true;

        /// <summary>
        /// Always null here, because this stub creates no cells; DevExpress returns the cell's
        /// element when that cell is realized on screen.
        /// </summary>
        public FrameworkElement GetCellElementByRowHandleAndColumn(int rowHandle, ColumnBase column) => null;

        /// <summary>The stand-in draws nothing, so it writes no file.</summary>
        public void ExportToXlsx(string filePath)
        {
        }

        private static void OnFocusedRowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (DataViewBase)d;
            view.FocusedRowChanged?.Invoke(view, new FocusedRowChangedEventArgs(view, e.OldValue, e.NewValue));
        }

        private static void OnFocusedColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (DataViewBase)d;
            view.FocusedColumnChanged?.Invoke(view, new FocusedColumnChangedEventArgs(view, (ColumnBase)e.OldValue, (ColumnBase)e.NewValue));
        }
    }

    /// <summary>The common base of the table and tree list views.</summary>
    public class GridDataViewBase : DataViewBase
    {
    }

    public class GridViewBase : GridDataViewBase
    {
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register(nameof(ShowGroupPanel), typeof(bool), typeof(GridViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowAutoFilterRowProperty =
            DependencyProperty.Register(nameof(ShowAutoFilterRow), typeof(bool), typeof(GridViewBase));
        public static readonly DependencyProperty AllowGroupingProperty =
            DependencyProperty.Register(nameof(AllowGrouping), typeof(bool), typeof(GridViewBase), new PropertyMetadata(true));
        public static readonly DependencyProperty VisibleColumnsProperty =
            DependencyProperty.Register(nameof(VisibleColumns), typeof(IList<GridColumn>), typeof(GridViewBase));

        public bool ShowGroupPanel { get => (bool)GetValue(ShowGroupPanelProperty); set => SetValue(ShowGroupPanelProperty, value); }
        public bool ShowAutoFilterRow { get => (bool)GetValue(ShowAutoFilterRowProperty); set => SetValue(ShowAutoFilterRowProperty, value); }
        public bool AllowGrouping { get => (bool)GetValue(AllowGroupingProperty); set => SetValue(AllowGroupingProperty, value); }
        public IList<GridColumn> VisibleColumns { get => (IList<GridColumn>)GetValue(VisibleColumnsProperty); set => SetValue(VisibleColumnsProperty, value); }

        /// <summary>The grid that shows this view.</summary>
        public GridControl Grid => DataControl as GridControl;

        /// <summary>The grid's built-in context menu.</summary>
        public BarPopupBase GridMenu { get; } = new PopupMenu();

        public event CellValueChangedEventHandler CellValueChanged;
        public event GridSelectionChangedEventHandler SelectionChanged;
    }

    public class FormatConditionCollection : ObservableCollection<FormatCondition>
    {
    }

    public class TableView : GridViewBase
    {
        public static readonly DependencyProperty AutoWidthProperty =
            DependencyProperty.Register(nameof(AutoWidth), typeof(bool), typeof(TableView));
        public static readonly DependencyProperty ShowVerticalLinesProperty =
            DependencyProperty.Register(nameof(ShowVerticalLines), typeof(bool), typeof(TableView), new PropertyMetadata(true));
        public static readonly DependencyProperty AlternateRowBackgroundProperty =
            DependencyProperty.Register(nameof(AlternateRowBackground), typeof(Brush), typeof(TableView));
        public static readonly DependencyProperty RowIndicatorContentTemplateProperty =
            DependencyProperty.Register(nameof(RowIndicatorContentTemplate), typeof(DataTemplate), typeof(TableView));
        public static readonly DependencyProperty IndicatorWidthProperty =
            DependencyProperty.Register(nameof(IndicatorWidth), typeof(double), typeof(TableView), new PropertyMetadata(17d));

        private readonly List<GridCell> selectedCells = new List<GridCell>();

        public bool AutoWidth { get => (bool)GetValue(AutoWidthProperty); set => SetValue(AutoWidthProperty, value); }
        public bool ShowVerticalLines { get => (bool)GetValue(ShowVerticalLinesProperty); set => SetValue(ShowVerticalLinesProperty, value); }
        public Brush AlternateRowBackground { get => (Brush)GetValue(AlternateRowBackgroundProperty); set => SetValue(AlternateRowBackgroundProperty, value); }
        public DataTemplate RowIndicatorContentTemplate { get => (DataTemplate)GetValue(RowIndicatorContentTemplateProperty); set => SetValue(RowIndicatorContentTemplateProperty, value); }
        public double IndicatorWidth { get => (double)GetValue(IndicatorWidthProperty); set => SetValue(IndicatorWidthProperty, value); }
        public FormatConditionCollection FormatConditions { get; } = new FormatConditionCollection();

        /// <summary>The selected rows, read back from the grid by their handles.</summary>
        public SelectedRowsCollection SelectedRows => new SelectedRowsCollection(SelectedHandles.Select(h => Grid?.GetRow(h)));

        public void SelectCell(int rowHandle, GridColumn column)
        {
            if (!IsCellSelected(rowHandle, column))
                selectedCells.Add(new GridCell(rowHandle, column));
        }

        /// <summary>Selects the block of cells between the two corners; rows are taken by handle order, columns by grid order.</summary>
        public void SelectCells(int startRowHandle, GridColumn startColumn, int endRowHandle, GridColumn endColumn)
        {
            var columns = Grid?.Columns;
            int first = columns?.IndexOf(startColumn) ?? -1;
            int last = columns?.IndexOf(endColumn) ?? -1;
            for (int handle = startRowHandle; handle <= endRowHandle; handle++)
                for (int index = first; index >= 0 && index <= last; index++)
                    SelectCell(handle, columns[index]);
        }

        public bool IsCellSelected(int rowHandle, GridColumn column) =>
            selectedCells.Any(c => c.RowHandle == rowHandle && c.Column == column);

        public IList<GridCell> GetSelectedCells() => selectedCells.ToList();

        public override void ClearSelection()
        {
            base.ClearSelection();
            selectedCells.Clear();
        }

        /// <summary>Finds what lies under an element; the stand-in lays nothing out, so it finds nothing.</summary>
        public TableViewHitInfo CalcHitInfo(DependencyObject d) => new TableViewHitInfo();
    }

    public enum ConditionRule
    {
        None,
        Equal,
        NotEqual,
        Between,
        NotBetween,
        Less,
        Greater,
        GreaterOrEqual,
        LessOrEqual,
        AboveOrEqual,
        Expression
    }

    public class FormatCondition : DependencyObject
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(FormatCondition));
        public static readonly DependencyProperty ValueRuleProperty =
            DependencyProperty.Register(nameof(ValueRule), typeof(ConditionRule), typeof(FormatCondition));
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register(nameof(Value1), typeof(object), typeof(FormatCondition));
        public static readonly DependencyProperty ApplyToRowProperty =
            DependencyProperty.Register(nameof(ApplyToRow), typeof(bool), typeof(FormatCondition));
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register(nameof(Background), typeof(Brush), typeof(FormatCondition));

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
        public ConditionRule ValueRule { get => (ConditionRule)GetValue(ValueRuleProperty); set => SetValue(ValueRuleProperty, value); }
        public object Value1 { get => GetValue(Value1Property); set => SetValue(Value1Property, value); }
        public bool ApplyToRow { get => (bool)GetValue(ApplyToRowProperty); set => SetValue(ApplyToRowProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    }
}
