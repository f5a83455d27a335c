/*
 * Modal window that shows a prepared exception report text and can open the logger's file path
 * through the shell.
 */
namespace DALRETRO
{
    using System.Windows;
    using System.Windows.Controls;
    using DevExpress.Xpf.Core;
    using DALRETRO.Helpers;
    using Infrastructure.Logger;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for ExceptionDetailWindow.xaml.
    /// </summary>
    public partial class ExceptionDetailWindow : DXWindow
    {
        /// <summary>
        /// Конструктор окна деталей исключения.
        /// </summary>
        /// <param name="msg">Сообщение.</param>
        public ExceptionDetailWindow(string msg)
        {
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            this.eDetailText.Text = msg;
        }

        /// <summary>
        /// OK only sets DialogResult to true, which closes the dialog.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e) => this.DialogResult = true;

        private void bShowLogsFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start hands FilePath to the shell. Any failure, such as a missing path,
                // is swallowed, so the button then does nothing.
                System.Diagnostics.Process.Start(FileLogger.GetLogger().FilePath);
            }
            catch
            {
            }
        }
    }
}
