/*
 * Shows a demo message in a DevExpress window with the small icon set; OK simply closes it without
 * setting any dialog result.
 */
using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for DemoMessageWindow.xaml
    /// </summary>
    public partial class DemoMessageWindow : DevExpress.Xpf.Core.DXWindow
    {
        public DemoMessageWindow()
        {
            InitializeComponent();
            Helpers.WindowHelper.SetSmallIcon(this);
        }
        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
