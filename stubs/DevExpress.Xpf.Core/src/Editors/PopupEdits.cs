// Stand-in for the DevExpress 12.2 WPF drop-down editors (PopupBaseEdit, LookUpEditBase, ComboBoxEdit, ComboBoxEditItem,
// DateEdit, ComboBoxEditStrategy) and their style settings: they hold the items, selection and settings that callers set
// and raise the popup events when their popup is opened or closed through them; no popup is shown.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Editors
{
    public enum EditorPlacement
    {
        None,
        EditBox,
        Popup,
        InContent
    }

    public enum FindMode
    {
        Always,
        FindClick
    }

    public delegate void OpenPopupEventHandler(object sender, OpenPopupEventArgs e);
    public delegate void ClosePopupEventHandler(object sender, ClosePopupEventArgs e);

    public class OpenPopupEventArgs : CancelEventArgs
    {
    }

    public class ClosePopupEventArgs : RoutedEventArgs
    {
        public ClosePopupEventArgs(object editValue)
        {
            EditValue = editValue;
        }

        public object EditValue { get; set; }
    }

    public class BaseEditStyleSettings : DependencyObject
    {
    }

    public class PopupBaseEditStyleSettings : BaseEditStyleSettings
    {
    }

    public class ComboBoxStyleSettings : PopupBaseEditStyleSettings
    {
    }

    public class CheckedComboBoxStyleSettings : ComboBoxStyleSettings
    {
    }

    public class TextEditStyleSettings : BaseEditStyleSettings
    {
        public static readonly DependencyProperty TextHorizontalAlignmentProperty =
            DependencyProperty.Register(nameof(TextHorizontalAlignment), typeof(HorizontalAlignment), typeof(TextEditStyleSettings));

        public HorizontalAlignment TextHorizontalAlignment { get => (HorizontalAlignment)GetValue(TextHorizontalAlignmentProperty); set => SetValue(TextHorizontalAlignmentProperty, value); }
    }

    public class PopupBaseEdit : ButtonEdit
    {
        /// <summary>
        /// Setting this directly raises no popup events in the stub; only ShowPopup and ClosePopup
        /// do. DevExpress opens or closes the popup, with its events, on either path.
        /// </summary>
        public static readonly DependencyProperty IsPopupOpenProperty =
            DependencyProperty.Register(nameof(IsPopupOpen), typeof(bool), typeof(PopupBaseEdit));
        public static readonly DependencyProperty PopupContentTemplateProperty =
            DependencyProperty.Register(nameof(PopupContentTemplate), typeof(ControlTemplate), typeof(PopupBaseEdit));
        public static readonly DependencyProperty PopupHeightProperty =
            DependencyProperty.Register(nameof(PopupHeight), typeof(double), typeof(PopupBaseEdit), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty PopupWidthProperty =
            DependencyProperty.Register(nameof(PopupWidth), typeof(double), typeof(PopupBaseEdit), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty PopupMinHeightProperty =
            DependencyProperty.Register(nameof(PopupMinHeight), typeof(double), typeof(PopupBaseEdit));
        public static readonly DependencyProperty PopupMinWidthProperty =
            DependencyProperty.Register(nameof(PopupMinWidth), typeof(double), typeof(PopupBaseEdit));
        public static readonly DependencyProperty ShowSizeGripProperty =
            DependencyProperty.Register(nameof(ShowSizeGrip), typeof(bool), typeof(PopupBaseEdit));
        public static readonly DependencyProperty IsPopupAutoWidthProperty =
            DependencyProperty.Register(nameof(IsPopupAutoWidth), typeof(bool), typeof(PopupBaseEdit), new PropertyMetadata(true));
        public static readonly DependencyProperty PopupOwnerEditProperty =
            DependencyProperty.RegisterAttached("PopupOwnerEdit", typeof(PopupBaseEdit), typeof(PopupBaseEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public bool IsPopupOpen { get => (bool)GetValue(IsPopupOpenProperty); set => SetValue(IsPopupOpenProperty, value); }
        public ControlTemplate PopupContentTemplate { get => (ControlTemplate)GetValue(PopupContentTemplateProperty); set => SetValue(PopupContentTemplateProperty, value); }
        public double PopupHeight { get => (double)GetValue(PopupHeightProperty); set => SetValue(PopupHeightProperty, value); }
        public double PopupWidth { get => (double)GetValue(PopupWidthProperty); set => SetValue(PopupWidthProperty, value); }
        public double PopupMinHeight { get => (double)GetValue(PopupMinHeightProperty); set => SetValue(PopupMinHeightProperty, value); }
        public double PopupMinWidth { get => (double)GetValue(PopupMinWidthProperty); set => SetValue(PopupMinWidthProperty, value); }
        public bool ShowSizeGrip { get => (bool)GetValue(ShowSizeGripProperty); set => SetValue(ShowSizeGripProperty, value); }
        public bool IsPopupAutoWidth { get => (bool)GetValue(IsPopupAutoWidthProperty); set => SetValue(IsPopupAutoWidthProperty, value); }

        /// <summary>The element shown in the popup; the stand-in builds none.</summary>
        public FrameworkElement PopupElement { get; protected set; }

        public static PopupBaseEdit GetPopupOwnerEdit(DependencyObject element) => (PopupBaseEdit)element.GetValue(PopupOwnerEditProperty);
        public static void SetPopupOwnerEdit(DependencyObject element, PopupBaseEdit value) => element.SetValue(PopupOwnerEditProperty, value);

        public event OpenPopupEventHandler PopupOpening;
        public event RoutedEventHandler PopupOpened;
        public event ClosePopupEventHandler PopupClosed;

        public void ShowPopup()
        {
            var args = new OpenPopupEventArgs();
            PopupOpening?.Invoke(this, args);
            if (args.Cancel)
                return;
            IsPopupOpen = true;
            OnPopupOpened();
        }

        public void ClosePopup()
        {
            IsPopupOpen = false;
            OnPopupClosed();
        }

        /// <summary>Takes the value chosen in the popup; the stand-in's popup chooses nothing.</summary>
        protected virtual void AcceptPopupValue()
        {
        }

        protected virtual void OnPopupOpened()
        {
            PopupOpened?.Invoke(this, new RoutedEventArgs());
        }

        protected virtual void OnPopupClosed()
        {
            PopupClosed?.Invoke(this, new ClosePopupEventArgs(EditValue));
        }
    }

    [ContentProperty(nameof(Items))]
    public class LookUpEditBase : PopupBaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(LookUpEditBase));
        public static readonly DependencyProperty DisplayMemberProperty =
            DependencyProperty.Register(nameof(DisplayMember), typeof(string), typeof(LookUpEditBase));
        public static readonly DependencyProperty ValueMemberProperty =
            DependencyProperty.Register(nameof(ValueMember), typeof(string), typeof(LookUpEditBase));
        /// <summary>
        /// SelectedIndex, SelectedItem, SelectedItems and EditValue are not kept in step here.
        /// DevExpress updates the others when one of them changes, so a caller that sets only one
        /// sees the rest unchanged in this stub.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(LookUpEditBase),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(LookUpEditBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty AutoCompleteProperty =
            DependencyProperty.Register(nameof(AutoComplete), typeof(bool), typeof(LookUpEditBase));
        public static readonly DependencyProperty FilterCriteriaProperty =
            DependencyProperty.Register(nameof(FilterCriteria), typeof(CriteriaOperator), typeof(LookUpEditBase));
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(LookUpEditBase));
        public static readonly DependencyProperty StyleSettingsProperty =
            DependencyProperty.Register(nameof(StyleSettings), typeof(BaseEditStyleSettings), typeof(LookUpEditBase));
        public static readonly DependencyProperty IncrementalFilteringProperty =
            DependencyProperty.Register(nameof(IncrementalFiltering), typeof(bool?), typeof(LookUpEditBase));
        public static readonly DependencyProperty FilterConditionProperty =
            DependencyProperty.Register(nameof(FilterCondition), typeof(FilterCondition), typeof(LookUpEditBase));
        public static readonly DependencyProperty FindButtonPlacementProperty =
            DependencyProperty.Register(nameof(FindButtonPlacement), typeof(EditorPlacement?), typeof(LookUpEditBase));
        public static readonly DependencyProperty FindModeProperty =
            DependencyProperty.Register(nameof(FindMode), typeof(FindMode), typeof(LookUpEditBase));
        public static readonly DependencyProperty EditValueConverterProperty =
            DependencyProperty.Register(nameof(EditValueConverter), typeof(IValueConverter), typeof(LookUpEditBase));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
        public string ValueMember { get => (string)GetValue(ValueMemberProperty); set => SetValue(ValueMemberProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool AutoComplete { get => (bool)GetValue(AutoCompleteProperty); set => SetValue(AutoCompleteProperty, value); }
        public CriteriaOperator FilterCriteria { get => (CriteriaOperator)GetValue(FilterCriteriaProperty); set => SetValue(FilterCriteriaProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public BaseEditStyleSettings StyleSettings { get => (BaseEditStyleSettings)GetValue(StyleSettingsProperty); set => SetValue(StyleSettingsProperty, value); }
        public bool? IncrementalFiltering { get => (bool?)GetValue(IncrementalFilteringProperty); set => SetValue(IncrementalFilteringProperty, value); }
        public FilterCondition FilterCondition { get => (FilterCondition)GetValue(FilterConditionProperty); set => SetValue(FilterConditionProperty, value); }
        public EditorPlacement? FindButtonPlacement { get => (EditorPlacement?)GetValue(FindButtonPlacementProperty); set => SetValue(FindButtonPlacementProperty, value); }
        public FindMode FindMode { get => (FindMode)GetValue(FindModeProperty); set => SetValue(FindModeProperty, value); }
        public IValueConverter EditValueConverter { get => (IValueConverter)GetValue(EditValueConverterProperty); set => SetValue(EditValueConverterProperty, value); }

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public event RoutedEventHandler SelectedIndexChanged;

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (LookUpEditBase)d;
            edit.SelectedIndexChanged?.Invoke(edit, new RoutedEventArgs());
        }
    }

    public class ComboBoxEdit : LookUpEditBase
    {
    }

    public class ComboBoxEditItem : ContentControl
    {
    }

    /// <summary>How a combo box turns typed text into a filter; the stand-in builds no filter of its own.</summary>
    public class ComboBoxEditStrategy : EditStrategyBase
    {
        public ComboBoxEditStrategy(ComboBoxEdit editor) : base(editor)
        {
        }

        protected virtual CriteriaOperator CreateDisplayFilterCriteria(string text) => null;
    }

    public class DateEdit : PopupBaseEdit
    {
        /// <summary>
        /// This stub does not tie DateTime to EditValue. The DevExpress DateEdit keeps the two in
        /// step.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register(nameof(DateTime), typeof(DateTime), typeof(DateEdit),
                new FrameworkPropertyMetadata(default(DateTime), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTime DateTime { get => (DateTime)GetValue(DateTimeProperty); set => SetValue(DateTimeProperty, value); }
    }
}
