// Stand-in for DevExpress.Xpf.Core.DXMessageBox (DevExpress 12.2): passes the call to the WPF MessageBox.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// Shows the plain system dialog, so unlike the DevExpress DXMessageBox it does not take on the
    /// application's DevExpress theme.
    /// </summary>
    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) =>
            MessageBox.Show(messageBoxText);

        public static MessageBoxResult Show(string messageBoxText, string caption) =>
            MessageBox.Show(messageBoxText, caption);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) =>
            MessageBox.Show(messageBoxText, caption, button);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            MessageBox.Show(messageBoxText, caption, button, icon);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) =>
            MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);

        public static MessageBoxResult Show(FrameworkElement owner, string messageBoxText) =>
            Show(owner, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(FrameworkElement owner, string messageBoxText, string caption) =>
            Show(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(FrameworkElement owner, string messageBoxText, string caption, MessageBoxButton button) =>
            Show(owner, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(FrameworkElement owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            Show(owner, messageBoxText, caption, button, icon, MessageBoxResult.None);

        public static MessageBoxResult Show(FrameworkElement owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            Window window = owner as Window ?? (owner != null ? Window.GetWindow(owner) : null);
            return window != null
                ? MessageBox.Show(window, messageBoxText, caption, button, icon, defaultResult)
                : MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);
        }
    }
}
