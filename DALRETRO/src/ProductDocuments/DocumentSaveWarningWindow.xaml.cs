/*
 * A modal warning dialog whose two buttons close it by setting DialogResult: cancel gives false
 * and continue gives true, which ShowDialog then returns to the caller.
 */
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;
using System.Windows;

namespace DALRETRO.ProductDocuments
{
    /// <summary>
    /// Логика взаимодействия для DocumentSaveWarningWindow.xaml
    /// </summary>
    public partial class DocumentSaveWarningWindow : DXWindow
    {
        public DocumentSaveWarningWindow()
        {
            InitializeComponent();

            WindowHelper.SetSmallIcon(this);
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog.
            DialogResult = false;
        }

        private void bContinue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
