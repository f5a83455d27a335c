using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace DALRETRO.Helpers
{
    /// <summary>
    /// Окна программы: владелец элемента, значок, кнопка свёртывания, верхнее окно
    /// </summary>
    public static class WindowHelper
    {
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        /// <summary>
        /// Окно, в котором лежит элемент (null, если элемент не в окне)
        /// </summary>
        public static Window GetWindow(this DependencyObject element)
        {
            return element == null ? null : Window.GetWindow(element);
        }

        /// <summary>
        /// Значок окна — значок главного окна программы
        /// </summary>
        public static void SetSmallIcon(this Window window)
        {
            var mainWindow = Application.Current?.MainWindow;
            if (window != null && window.Icon == null && mainWindow != null && mainWindow != window)
                window.Icon = mainWindow.Icon;
        }

        /// <summary>
        /// Убрать кнопку свёртывания окна
        /// </summary>
        public static void HideMinimizeButton(this Window window)
        {
            if (window == null)
                return;

            var handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero)
                RemoveMinimizeBox(handle);
            else
                window.SourceInitialized += (s, e) => RemoveMinimizeBox(new WindowInteropHelper(window).Handle);
        }

        private static void RemoveMinimizeBox(IntPtr handle)
        {
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_MINIMIZEBOX);
        }

        /// <summary>
        /// Активное окно программы, иначе главное
        /// </summary>
        public static Window GetTopmostAppWindow()
        {
            var app = Application.Current;
            if (app == null)
                return null;

            return app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app.MainWindow;
        }
    }
}
