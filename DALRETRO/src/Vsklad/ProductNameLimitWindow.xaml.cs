/*
 * Dialog that shows a warning panel with Yes and No, or an OK panel after SetOk; Yes and OK close
 * it with DialogResult true, No with false.
 */
using System.Windows;
using System.Windows.Controls;
using DALRETRO.Helpers;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;

using DevExpress.Xpf.Editors;

namespace DALRETRO.Vsklad
{
    /// <summary>
    /// Логика взаимодействия для ProductNameLimitWindow.xaml
    /// </summary>
    public partial class ProductNameLimitWindow : DevExpress.Xpf.Core.DXWindow
    {
        public ProductNameLimitWindow()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Swaps the visible panel from the warning one to the OK one.
        /// </summary>
        public void SetOk()
        {
            this.gridResultOk.Visibility = Visibility.Visible;
            this.gridResultWarning.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
