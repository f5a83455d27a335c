// Stand-in for DevExpress.Xpf.Core.DXWindow (DevExpress 12.2): a plain WPF Window holding the caption-button flags.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// The Show* flags are only stored and nothing reads them, so the window keeps the standard
    /// Windows title bar with every button; the DevExpress DXWindow draws its own themed title bar
    /// and shows or hides its parts by these flags.
    /// </summary>
    public class DXWindow : Window
    {
        public static readonly DependencyProperty ShowIconProperty =
            DependencyProperty.Register(nameof(ShowIcon), typeof(bool), typeof(DXWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowMaxButtonProperty =
            DependencyProperty.Register(nameof(ShowMaxButton), typeof(bool), typeof(DXWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowMinButtonProperty =
            DependencyProperty.Register(nameof(ShowMinButton), typeof(bool), typeof(DXWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowMaximizeButtonProperty =
            DependencyProperty.Register(nameof(ShowMaximizeButton), typeof(bool), typeof(DXWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowMinimizeButtonProperty =
            DependencyProperty.Register(nameof(ShowMinimizeButton), typeof(bool), typeof(DXWindow), new PropertyMetadata(true));

        public bool ShowIcon { get => (bool)GetValue(ShowIconProperty); set => SetValue(ShowIconProperty, value); }
        public bool ShowMaxButton { get => (bool)GetValue(ShowMaxButtonProperty); set => SetValue(ShowMaxButtonProperty, value); }
        public bool ShowMinButton { get => (bool)GetValue(ShowMinButtonProperty); set => SetValue(ShowMinButtonProperty, value); }
        public bool ShowMaximizeButton { get => (bool)GetValue(ShowMaximizeButtonProperty); set => SetValue(ShowMaximizeButtonProperty, value); }
        public bool ShowMinimizeButton { get => (bool)GetValue(ShowMinimizeButtonProperty); set => SetValue(ShowMinimizeButtonProperty, value); }
    }
}
