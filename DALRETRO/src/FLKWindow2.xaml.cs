/*
 * A dialog whose Proceed button is enabled by the caller and whose reserve panels depend on the
 * reserve mode. Proceed and part-reserve both close with true and Cancel with false, so
 * DialogResult alone does not tell the two positive buttons apart.
 */
using DALRETRO.Helpers;
using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для FLKWindow2.xaml
    /// </summary>
    public partial class FLKWindow2 : DevExpress.Xpf.Core.DXWindow
    {
        public FLKWindow2(bool allowButtons, ReserveMode mode)
        {
            InitializeComponent();

            bProceed.IsEnabled = allowButtons;

            // At most one panel shows: the part-reserve panel for AllowReserve, the warning for
            // NotAllowReserve, and neither for any other mode.
            panelPartReserve.Visibility = mode == ReserveMode.AllowReserve ? Visibility.Visible : Visibility.Collapsed;
            panelPartReserveWarning.Visibility = mode == ReserveMode.NotAllowReserve ? Visibility.Visible : Visibility.Collapsed;
        }

        private void bProceed_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void bCancel_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.SetSmallIcon(this);
        }

        private void bPartReserv_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
