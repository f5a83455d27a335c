/*
 * Gives the import window a busy state and a short message that closes by itself. ShowLoading and
 * HideLoading must be called in pairs. ShowToast opens an owned window without a border and
 * without taking focus. The window is placed once its size is known, and a one-shot timer closes
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Xpf.Ribbon;

namespace DALRETRO.Import
{
    /// <summary>
    /// Ожидание долгой операции и всплывающее сообщение поверх окна импорта.
    /// </summary>
    public partial class ImportWindow : DXRibbonWindow
    {
        private void ShowLoading()
        {
            // OverrideCursor applies to the whole application until it is reset. If HideLoading is
            // never reached, the wait cursor stays.
            Mouse.OverrideCursor = Cursors.Wait;
            IsEnabled = false;
        }

        private void HideLoading()
        {
            IsEnabled = true;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Показывает сообщение внизу окна; оно закрывается само через заданное число миллисекунд.
        /// </summary>
        private void ShowToast(string message, int milliseconds)
        {
            var toast = new Window
            {
                Owner = this,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Content = new Border
                {
                    Background = Brushes.LightYellow,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Padding = new Thickness(12, 8, 12, 8),
                    Child = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 420 }
                }
            };
            // ActualWidth and ActualHeight are known only after layout, so the window is placed in
            // Loaded. It is centred horizontally, with its bottom 40 units above the owner's
            // bottom. For Left 100, an 800-wide owner and a 200-wide toast, toast.Left is 400.
            toast.Loaded += (s, a) =>
            {
                toast.Left = Left + (ActualWidth - toast.ActualWidth) / 2;
                toast.Top = Top + ActualHeight - toast.ActualHeight - 40;
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (s, a) =>
            {
                // The timer stops in its first Tick, so the toast is closed exactly once.
                timer.Stop();
                toast.Close();
            };
            toast.Show();
            timer.Start();
        }
    }
}
