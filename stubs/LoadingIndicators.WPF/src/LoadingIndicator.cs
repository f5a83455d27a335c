// Stand-in for LoadingIndicators.WPF's LoadingIndicator control (written from DALRETRO's XAML and code).
// It holds IsActive; it draws no animation.
using System.Windows;
using System.Windows.Controls;

namespace LoadingIndicators.WPF
{
    public class LoadingIndicator : Control
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(LoadingIndicator), new PropertyMetadata(true));

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
    }
}
