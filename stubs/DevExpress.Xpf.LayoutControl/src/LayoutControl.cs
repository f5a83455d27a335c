// Stand-in for the DevExpress 12.2 WPF layout control (LayoutControl, LayoutGroup, LayoutItem): WPF panels and a labelled
// content holder; sizes nothing beyond what a StackPanel does.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/layoutcontrol", "DevExpress.Xpf.LayoutControl")]

namespace DevExpress.Xpf.LayoutControl
{
    public class LayoutGroup : StackPanel
    {
    }

    public class LayoutControl : LayoutGroup
    {
        /// <summary>
        /// Stored only: the StackPanel base leaves no space around the children, unlike DevExpress,
        /// which applies the padding.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty =
            DependencyProperty.Register(nameof(Padding), typeof(Thickness), typeof(LayoutControl));

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        public static readonly DependencyProperty AllowHorizontalSizingProperty =
            DependencyProperty.RegisterAttached("AllowHorizontalSizing", typeof(bool), typeof(LayoutControl));
        public static readonly DependencyProperty AllowVerticalSizingProperty =
            DependencyProperty.RegisterAttached("AllowVerticalSizing", typeof(bool), typeof(LayoutControl));

        public static bool GetAllowHorizontalSizing(DependencyObject element) => (bool)element.GetValue(AllowHorizontalSizingProperty);
        public static void SetAllowHorizontalSizing(DependencyObject element, bool value) => element.SetValue(AllowHorizontalSizingProperty, value);
        public static bool GetAllowVerticalSizing(DependencyObject element) => (bool)element.GetValue(AllowVerticalSizingProperty);
        public static void SetAllowVerticalSizing(DependencyObject element, bool value) => element.SetValue(AllowVerticalSizingProperty, value);
    }

    public class LayoutItem : ContentControl
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(object), typeof(LayoutItem));

        public object Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    }
}
