/*
 * Modal DevExpress dialog with the small icon set; OK sets DialogResult true and Cancel sets it
 * false, which closes a window opened with ShowDialog and returns that value to the caller.
 */
using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for DetailProductsWindow.xaml
    /// </summary>
    public partial class DetailProductsWindow : DevExpress.Xpf.Core.DXWindow
    {
        public DetailProductsWindow()
        {
            InitializeComponent();
            Helpers.WindowHelper.SetSmallIcon(this);
        }
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
           DialogResult = false;
        }
    }
}
