/*
 * Plain OK/Cancel dialog: OK sets DialogResult to true and Cancel sets it to false.
 */
using DevExpress.Xpf.Core;
using System.Windows;

namespace DALRETRO.Vsklad
{
    public partial class ImportKDTSettings : DXWindow
    {
        public ImportKDTSettings()
        {
            InitializeComponent();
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
