// Stand-in for the DevExpress 12.2 WPF in-place editor settings (DevExpress.Xpf.Editors.Settings) that grid columns carry:
// plain holders of what callers set.
using System.Windows;

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>
    /// Values set on these settings only sit on the object and no editor is built from them, so no
    /// format, alignment or lookup items reach any cell, unlike DevExpress, where a grid creates
    /// its cell editors from a column's settings.
    /// </summary>
    public class BaseEditSettings : FrameworkContentElement
    {
        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register(nameof(DisplayFormat), typeof(string), typeof(BaseEditSettings));
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register(nameof(HorizontalContentAlignment), typeof(EditSettingsHorizontalAlignment), typeof(BaseEditSettings));
        public static readonly DependencyProperty StyleSettingsProperty =
            DependencyProperty.Register(nameof(StyleSettings), typeof(BaseEditStyleSettings), typeof(BaseEditSettings));

        public string DisplayFormat { get => (string)GetValue(DisplayFormatProperty); set => SetValue(DisplayFormatProperty, value); }
        public EditSettingsHorizontalAlignment HorizontalContentAlignment { get => (EditSettingsHorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); set => SetValue(HorizontalContentAlignmentProperty, value); }
        public BaseEditStyleSettings StyleSettings { get => (BaseEditStyleSettings)GetValue(StyleSettingsProperty); set => SetValue(StyleSettingsProperty, value); }
    }

    public enum EditSettingsHorizontalAlignment
    {
        Default,
        Left,
        Right,
        Center,
        Stretch
    }

    public class TextEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register(nameof(MaxLength), typeof(int), typeof(TextEditSettings));
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(nameof(TextWrapping), typeof(TextWrapping), typeof(TextEditSettings));

        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public TextWrapping TextWrapping { get => (TextWrapping)GetValue(TextWrappingProperty); set => SetValue(TextWrappingProperty, value); }
    }

    public class ButtonEditSettings : TextEditSettings
    {
        /// <summary>
        /// Never raised here, since no button exists; DevExpress raises it when the default button
        /// of the button editor is clicked.
        /// </summary>
        public event RoutedEventHandler DefaultButtonClick;
    }

    public class PopupBaseEditSettings : ButtonEditSettings
    {
        public static readonly DependencyProperty IsTextEditableProperty =
            DependencyProperty.Register(nameof(IsTextEditable), typeof(bool?), typeof(PopupBaseEditSettings));

        public bool? IsTextEditable { get => (bool?)GetValue(IsTextEditableProperty); set => SetValue(IsTextEditableProperty, value); }
    }

    public class LookUpEditSettingsBase : PopupBaseEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(LookUpEditSettingsBase));
        public static readonly DependencyProperty DisplayMemberProperty =
            DependencyProperty.Register(nameof(DisplayMember), typeof(string), typeof(LookUpEditSettingsBase));
        public static readonly DependencyProperty ValueMemberProperty =
            DependencyProperty.Register(nameof(ValueMember), typeof(string), typeof(LookUpEditSettingsBase));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
        public string ValueMember { get => (string)GetValue(ValueMemberProperty); set => SetValue(ValueMemberProperty, value); }
        public System.Collections.ObjectModel.ObservableCollection<object> Items { get; } = new System.Collections.ObjectModel.ObservableCollection<object>();
    }

    public class ComboBoxEditSettings : LookUpEditSettingsBase
    {
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(ComboBoxEditSettings));
        public static readonly DependencyProperty ApplyItemTemplateToSelectedItemProperty =
            DependencyProperty.Register(nameof(ApplyItemTemplateToSelectedItem), typeof(bool), typeof(ComboBoxEditSettings));

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public bool ApplyItemTemplateToSelectedItem { get => (bool)GetValue(ApplyItemTemplateToSelectedItemProperty); set => SetValue(ApplyItemTemplateToSelectedItemProperty, value); }
    }

    public class DateEditSettings : PopupBaseEditSettings
    {
    }

    public class MemoEditSettings : PopupBaseEditSettings
    {
        public static readonly DependencyProperty ShowIconProperty =
            DependencyProperty.Register(nameof(ShowIcon), typeof(bool), typeof(MemoEditSettings), new PropertyMetadata(true));
        public static readonly DependencyProperty MemoAcceptsReturnProperty =
            DependencyProperty.Register(nameof(MemoAcceptsReturn), typeof(bool), typeof(MemoEditSettings), new PropertyMetadata(true));
        public static readonly DependencyProperty MemoAcceptsTabProperty =
            DependencyProperty.Register(nameof(MemoAcceptsTab), typeof(bool), typeof(MemoEditSettings), new PropertyMetadata(true));
        public static readonly DependencyProperty MemoTextWrappingProperty =
            DependencyProperty.Register(nameof(MemoTextWrapping), typeof(TextWrapping), typeof(MemoEditSettings));

        public bool ShowIcon { get => (bool)GetValue(ShowIconProperty); set => SetValue(ShowIconProperty, value); }
        public bool MemoAcceptsReturn { get => (bool)GetValue(MemoAcceptsReturnProperty); set => SetValue(MemoAcceptsReturnProperty, value); }
        public bool MemoAcceptsTab { get => (bool)GetValue(MemoAcceptsTabProperty); set => SetValue(MemoAcceptsTabProperty, value); }
        public TextWrapping MemoTextWrapping { get => (TextWrapping)GetValue(MemoTextWrappingProperty); set => SetValue(MemoTextWrappingProperty, value); }
    }

    public class SpinEditSettings : ButtonEditSettings
    {
    }

    public class CheckEditSettings : BaseEditSettings
    {
    }
}
