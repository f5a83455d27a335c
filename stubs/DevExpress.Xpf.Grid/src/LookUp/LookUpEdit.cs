// Stand-in for the DevExpress 12.2 WPF grid look-up editor (DevExpress.Xpf.Grid.LookUp: LookUpEdit and its style settings):
// a drop-down editor holding its items and options; no grid popup is built.
using System.Windows;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid.LookUp
{
    public class LookUpEdit : LookUpEditBase
    {
        public static readonly DependencyProperty AutoPopulateColumnsProperty =
            DependencyProperty.Register(nameof(AutoPopulateColumns), typeof(bool), typeof(LookUpEdit), new PropertyMetadata(true));

        public bool AutoPopulateColumns { get => (bool)GetValue(AutoPopulateColumnsProperty); set => SetValue(AutoPopulateColumnsProperty, value); }
    }

    public class LookUpEditStyleSettings : PopupBaseEditStyleSettings
    {
    }

    public class SearchLookUpEditStyleSettings : LookUpEditStyleSettings
    {
        public static readonly DependencyProperty IsTextEditableProperty =
            DependencyProperty.Register(nameof(IsTextEditable), typeof(bool?), typeof(SearchLookUpEditStyleSettings));

        public bool? IsTextEditable { get => (bool?)GetValue(IsTextEditableProperty); set => SetValue(IsTextEditableProperty, value); }
    }
}
