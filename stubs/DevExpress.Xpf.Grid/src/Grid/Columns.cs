// Stand-in for the DevExpress 12.2 WPF grid columns (ColumnBase, GridColumn, GridColumnHeader) and their enums:
// plain holders of the field name, header, editor settings, sorting and filter options that callers set.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Enums and column classes of the WPF grid in which each column setting is a dependency
    /// property that only stores its value, with the defaults given in its metadata. Setting one
    /// setting never changes another setting or any grid.
    /// </summary>
    public enum FixedStyle
    {
        None,
        Left,
        Right
    }

    [Flags]
    public enum BestFitArea
    {
        None = 0,
        Header = 1,
        Rows = 2,
        TotalSummary = 4,
        All = Header | Rows | TotalSummary
    }

    public enum FilterPopupMode
    {
        Default,
        List,
        CheckedList,
        Custom
    }

    public enum AutoFilterCondition
    {
        Default,
        Like,
        Equals,
        Contains
    }

    public class ColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(ColumnBase));
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ColumnBase));
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register(nameof(HeaderTemplate), typeof(DataTemplate), typeof(ColumnBase));
        public static readonly DependencyProperty HeaderStringFormatProperty =
            DependencyProperty.Register(nameof(HeaderStringFormat), typeof(string), typeof(ColumnBase));
        public static readonly DependencyProperty HeaderToolTipProperty =
            DependencyProperty.Register(nameof(HeaderToolTip), typeof(object), typeof(ColumnBase));
        public static readonly DependencyProperty HorizontalHeaderContentAlignmentProperty =
            DependencyProperty.Register(nameof(HorizontalHeaderContentAlignment), typeof(HorizontalAlignment), typeof(ColumnBase), new PropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty AllowEditingProperty =
            DependencyProperty.Register(nameof(AllowEditing), typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));
        public static readonly DependencyProperty AllowSortingProperty =
            DependencyProperty.Register(nameof(AllowSorting), typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));
        public static readonly DependencyProperty AllowColumnFilteringProperty =
            DependencyProperty.Register(nameof(AllowColumnFiltering), typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));
        public static readonly DependencyProperty AllowGroupingProperty =
            DependencyProperty.Register(nameof(AllowGrouping), typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));
        public static readonly DependencyProperty AllowMovingProperty =
            DependencyProperty.Register(nameof(AllowMoving), typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));
        public static readonly DependencyProperty AllowResizingProperty =
            DependencyProperty.Register(nameof(AllowResizing), typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));
        public static readonly DependencyProperty AllowBestFitProperty =
            DependencyProperty.Register(nameof(AllowBestFit), typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));
        public static readonly DependencyProperty AllowAutoFilterProperty =
            DependencyProperty.Register(nameof(AllowAutoFilter), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowSearchPanelProperty =
            DependencyProperty.Register(nameof(AllowSearchPanel), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowInColumnChooserProperty =
            DependencyProperty.Register(nameof(ShowInColumnChooser), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));
        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(ColumnBase));
        /// <summary>
        /// Visible and VisibleIndex do not depend on each other here, so hiding a column leaves its
        /// VisibleIndex as it was set; the real grid recomputes the visible indexes of its columns.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));
        public static readonly DependencyProperty VisibleIndexProperty =
            DependencyProperty.Register(nameof(VisibleIndex), typeof(int), typeof(ColumnBase), new PropertyMetadata(-1));
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(double), typeof(ColumnBase), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinWidthProperty =
            DependencyProperty.Register(nameof(MinWidth), typeof(double), typeof(ColumnBase));
        public static readonly DependencyProperty FixedWidthProperty =
            DependencyProperty.Register(nameof(FixedWidth), typeof(bool), typeof(ColumnBase));
        public static readonly DependencyProperty FixedProperty =
            DependencyProperty.Register(nameof(Fixed), typeof(FixedStyle), typeof(ColumnBase));
        public static readonly DependencyProperty BestFitAreaProperty =
            DependencyProperty.Register(nameof(BestFitArea), typeof(BestFitArea), typeof(ColumnBase));
        /// <summary>
        /// GroupIndex, SortIndex and SortOrder are only stored. The real column groups or sorts its
        /// grid and keeps the grid's SortInfo in step, but nothing in this stub reads these values
        /// or touches SortInfo.
        /// </summary>
        public static readonly DependencyProperty GroupIndexProperty =
            DependencyProperty.Register(nameof(GroupIndex), typeof(int), typeof(ColumnBase), new PropertyMetadata(-1));
        public static readonly DependencyProperty SortIndexProperty =
            DependencyProperty.Register(nameof(SortIndex), typeof(int), typeof(ColumnBase), new PropertyMetadata(-1));
        public static readonly DependencyProperty SortOrderProperty =
            DependencyProperty.Register(nameof(SortOrder), typeof(ColumnSortOrder), typeof(ColumnBase));
        public static readonly DependencyProperty SortModeProperty =
            DependencyProperty.Register(nameof(SortMode), typeof(ColumnSortMode), typeof(ColumnBase));
        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(ColumnBase));
        public static readonly DependencyProperty CellTemplateSelectorProperty =
            DependencyProperty.Register(nameof(CellTemplateSelector), typeof(DataTemplateSelector), typeof(ColumnBase));
        public static readonly DependencyProperty CellStyleProperty =
            DependencyProperty.Register(nameof(CellStyle), typeof(Style), typeof(ColumnBase));
        public static readonly DependencyProperty EditSettingsProperty =
            DependencyProperty.Register(nameof(EditSettings), typeof(BaseEditSettings), typeof(ColumnBase));
        public static readonly DependencyProperty UnboundTypeProperty =
            DependencyProperty.Register(nameof(UnboundType), typeof(UnboundColumnType), typeof(ColumnBase));
        public static readonly DependencyProperty FilterPopupModeProperty =
            DependencyProperty.Register(nameof(FilterPopupMode), typeof(FilterPopupMode), typeof(ColumnBase));
        public static readonly DependencyProperty AutoFilterConditionProperty =
            DependencyProperty.Register(nameof(AutoFilterCondition), typeof(AutoFilterCondition), typeof(ColumnBase));
        /// <summary>
        /// AutoFilterValue is only stored: setting it neither changes the grid's FilterCriteria nor
        /// raises FilterChanged, unlike the real column, which filters the rows by it.
        /// </summary>
        public static readonly DependencyProperty AutoFilterValueProperty =
            DependencyProperty.Register(nameof(AutoFilterValue), typeof(object), typeof(ColumnBase));
        public static readonly DependencyProperty ImmediateUpdateAutoFilterProperty =
            DependencyProperty.Register(nameof(ImmediateUpdateAutoFilter), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));
        public static readonly DependencyProperty ImmediateUpdateColumnFilterProperty =
            DependencyProperty.Register(nameof(ImmediateUpdateColumnFilter), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public string HeaderStringFormat { get => (string)GetValue(HeaderStringFormatProperty); set => SetValue(HeaderStringFormatProperty, value); }
        public object HeaderToolTip { get => GetValue(HeaderToolTipProperty); set => SetValue(HeaderToolTipProperty, value); }
        public HorizontalAlignment HorizontalHeaderContentAlignment { get => (HorizontalAlignment)GetValue(HorizontalHeaderContentAlignmentProperty); set => SetValue(HorizontalHeaderContentAlignmentProperty, value); }
        public DefaultBoolean AllowEditing { get => (DefaultBoolean)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public DefaultBoolean AllowSorting { get => (DefaultBoolean)GetValue(AllowSortingProperty); set => SetValue(AllowSortingProperty, value); }
        public DefaultBoolean AllowColumnFiltering { get => (DefaultBoolean)GetValue(AllowColumnFilteringProperty); set => SetValue(AllowColumnFilteringProperty, value); }
        public DefaultBoolean AllowGrouping { get => (DefaultBoolean)GetValue(AllowGroupingProperty); set => SetValue(AllowGroupingProperty, value); }
        public DefaultBoolean AllowMoving { get => (DefaultBoolean)GetValue(AllowMovingProperty); set => SetValue(AllowMovingProperty, value); }
        public DefaultBoolean AllowResizing { get => (DefaultBoolean)GetValue(AllowResizingProperty); set => SetValue(AllowResizingProperty, value); }
        public DefaultBoolean AllowBestFit { get => (DefaultBoolean)GetValue(AllowBestFitProperty); set => SetValue(AllowBestFitProperty, value); }
        public bool AllowAutoFilter { get => (bool)GetValue(AllowAutoFilterProperty); set => SetValue(AllowAutoFilterProperty, value); }
        public bool AllowSearchPanel { get => (bool)GetValue(AllowSearchPanelProperty); set => SetValue(AllowSearchPanelProperty, value); }
        public bool ShowInColumnChooser { get => (bool)GetValue(ShowInColumnChooserProperty); set => SetValue(ShowInColumnChooserProperty, value); }
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
        public int VisibleIndex { get => (int)GetValue(VisibleIndexProperty); set => SetValue(VisibleIndexProperty, value); }
        [System.ComponentModel.TypeConverter(typeof(ColumnWidthConverter))]
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public double MinWidth { get => (double)GetValue(MinWidthProperty); set => SetValue(MinWidthProperty, value); }
        public bool FixedWidth { get => (bool)GetValue(FixedWidthProperty); set => SetValue(FixedWidthProperty, value); }
        public FixedStyle Fixed { get => (FixedStyle)GetValue(FixedProperty); set => SetValue(FixedProperty, value); }
        public BestFitArea BestFitArea { get => (BestFitArea)GetValue(BestFitAreaProperty); set => SetValue(BestFitAreaProperty, value); }
        public int GroupIndex { get => (int)GetValue(GroupIndexProperty); set => SetValue(GroupIndexProperty, value); }
        public int SortIndex { get => (int)GetValue(SortIndexProperty); set => SetValue(SortIndexProperty, value); }
        public ColumnSortOrder SortOrder { get => (ColumnSortOrder)GetValue(SortOrderProperty); set => SetValue(SortOrderProperty, value); }
        public ColumnSortMode SortMode { get => (ColumnSortMode)GetValue(SortModeProperty); set => SetValue(SortModeProperty, value); }
        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
        public DataTemplateSelector CellTemplateSelector { get => (DataTemplateSelector)GetValue(CellTemplateSelectorProperty); set => SetValue(CellTemplateSelectorProperty, value); }
        public Style CellStyle { get => (Style)GetValue(CellStyleProperty); set => SetValue(CellStyleProperty, value); }
        public BaseEditSettings EditSettings { get => (BaseEditSettings)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }
        public UnboundColumnType UnboundType { get => (UnboundColumnType)GetValue(UnboundTypeProperty); set => SetValue(UnboundTypeProperty, value); }
        public FilterPopupMode FilterPopupMode { get => (FilterPopupMode)GetValue(FilterPopupModeProperty); set => SetValue(FilterPopupModeProperty, value); }
        public AutoFilterCondition AutoFilterCondition { get => (AutoFilterCondition)GetValue(AutoFilterConditionProperty); set => SetValue(AutoFilterConditionProperty, value); }
        public object AutoFilterValue { get => GetValue(AutoFilterValueProperty); set => SetValue(AutoFilterValueProperty, value); }
        public bool ImmediateUpdateAutoFilter { get => (bool)GetValue(ImmediateUpdateAutoFilterProperty); set => SetValue(ImmediateUpdateAutoFilterProperty, value); }
        public bool ImmediateUpdateColumnFilter { get => (bool)GetValue(ImmediateUpdateColumnFilterProperty); set => SetValue(ImmediateUpdateColumnFilterProperty, value); }

        /// <summary>The type of the bound field, as the caller set it.</summary>
        public Type FieldType { get; set; }

        /// <summary>The header's laid-out width; the stand-in lays nothing out and reports the set width.</summary>
        public double ActualHeaderWidth => double.IsNaN(Width) ? 0d : Width;

        public BindingBase DisplayMemberBinding { get; set; }
        public BindingBase Binding { get; set; }
    }

    /// <summary>Reads a column width from XAML: a length, or "*" for a column that takes the rest (kept as NaN).</summary>
    public class ColumnWidthConverter : LengthConverter
    {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) =>
            value is string text && text.Trim() == "*" ? double.NaN : base.ConvertFrom(context, culture, value);
    }

    public class GridColumn : ColumnBase
    {
    }

    public class GridColumnHeader : ContentControl
    {
    }

    /// <summary>The header of the row indicator column.</summary>
    public class IndicatorColumnHeader : ContentControl
    {
    }
}
