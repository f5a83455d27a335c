/*
 * Warning dialog whose DialogResult is false on Cancel and true on Continue, so the caller of
 * ShowDialog can tell whether to go on.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;

namespace DALRETRO.ProductDocuments
{
    /// <summary>
    /// Логика взаимодействия для ProductsNotEqualsCatalogsWarningWindow.xaml
    /// </summary>
    public partial class ProductsNotEqualsCatalogsWarningWindow
    {
        public ProductsNotEqualsCatalogsWarningWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
        }

        private void bCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bContinue_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
