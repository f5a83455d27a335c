/*
 * A dialog picks one of three modes for allocating expenses: by cost, by gross weight, or by
 * quantity. AllocateAdditionalExpensesMode reads and writes that choice through three radio
 * buttons. The caller sets the mode, shows the dialog, and reads the mode back when the result is
 * true.
 */
using System.Windows;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Helpers;

namespace DALRETRO.Vsklad
{
    /// <summary>
    /// Логика взаимодействия для VskladAllocateAdditionalExpensesWindow.xaml
    /// </summary>
    public partial class VskladAllocateAdditionalExpensesWindow
    {
        public VskladAllocateAdditionalExpensesWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
        }

        /// <summary>
        /// The getter checks cost, then weight, then quantity, and falls back to AllocateByCost
        /// when none is checked. The setter leaves the buttons unchanged for any other enum value.
        /// </summary>
        public VskladAllocateAdditionalExpensesMode AllocateAdditionalExpensesMode
        {
            get
            {
                if (rbAllocateInvoiceCost.IsChecked == true)
                    return VskladAllocateAdditionalExpensesMode.AllocateByCost;
                if (rbAllocateWeightBrutto.IsChecked == true)
                    return VskladAllocateAdditionalExpensesMode.AllocateByWeight;
                if (rbAllocateQuantity.IsChecked == true)
                    return VskladAllocateAdditionalExpensesMode.AllocateByPieces;

                return VskladAllocateAdditionalExpensesMode.AllocateByCost;
            }
            set
            {
                if (value == VskladAllocateAdditionalExpensesMode.AllocateByCost)
                    rbAllocateInvoiceCost.IsChecked = true;
                else if (value == VskladAllocateAdditionalExpensesMode.AllocateByWeight)
                    rbAllocateWeightBrutto.IsChecked = true;
                else if (value == VskladAllocateAdditionalExpensesMode.AllocateByPieces)
                    rbAllocateQuantity.IsChecked = true;
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and returns false from ShowDialog; it is
            // valid only when the window was opened with ShowDialog.
            DialogResult = false;
        }

        private void bAllocate_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Focus goes to the title field on load, so the user can type in it at once.
        /// </summary>
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            eAddExpensesTitle.Focus();
        }
    }
}
