/*
 * Code-behind for the updates panel: the link opens the download page through the system's default
 * handler, and left-button releases in the rich text box are marked handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Net.Cache;

namespace DALRETRO
{
    public partial class VUpdates : UserControl
    {
        public VUpdates()
        {
            InitializeComponent();
        }

        private void linkUpdatesOnSite_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.vendor.example/downloadpage/show/name/histgtm"));
        }

        private void richTextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
