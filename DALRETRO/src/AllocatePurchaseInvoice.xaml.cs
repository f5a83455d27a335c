/*
 * A dialog with five checkboxes for the values to allocate over receipt lines. OK closes it with
 * DialogResult true only when at least one is checked, and the caller then reads the boxes itself.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Выбор величин, которые распределяются по строкам прихода (вызывающий читает флажки)
    /// </summary>
    public partial class AllocatePurchaseInvoice : DXWindow
    {
        public AllocatePurchaseInvoice()
        {
            InitializeComponent();
            this.SetSmallIcon();
            this.HideMinimizeButton();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so != true counts both false and null as unchecked.
            if (chkBrutto.IsChecked != true && chkNetto.IsChecked != true && chkInvoiceCost.IsChecked != true
                && chkCustomsCost.IsChecked != true && chkSbor.IsChecked != true)
            {
                DXMessageBox.Show(this, "Отметьте, что распределить.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            DialogResult = true;
        }
    }
}
