/*
 * Yes/No dialog that asks whether to allocate a difference, with an optional pair of radio buttons
 * for the allocation mode. Yes closes with a true dialog result and No with false. Afterwards the
 * caller reads the chosen mode through AllocateDiffMode, and it can hide the mode choice through
 * IsVisibleAllocateDiffMode.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.Vsklad
{
    /// <summary>
    /// Логика взаимодействия для AllocateDiffWindow.xaml
    /// </summary>
    public partial class AllocateDiffWindow : DXWindow
    {
        public AllocateDiffWindow()
        {
            InitializeComponent();
            Helpers.WindowHelper.SetSmallIcon(this);
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public AllocateDiffMode AllocateDiffMode
        {
            // Returns None only when neither radio button is checked, for example when the mode
            // was never set and the markup checks neither button.
            get
            {
                if (rbLargeAmount.IsChecked == true)
                    return AllocateDiffMode.ByLargerAmount;
                else if (rbEvenly.IsChecked == true)
                    return AllocateDiffMode.Evenly;
                else
                    return AllocateDiffMode.None;
            }
            // Any value other than Evenly, None included, checks the larger-amount button, so None
            // written here reads back as ByLargerAmount.
            set
            {
                if (value == AllocateDiffMode.ByLargerAmount)
                    rbLargeAmount.IsChecked = true;
                else if (value == AllocateDiffMode.Evenly)
                    rbEvenly.IsChecked = true;
                else
                    rbLargeAmount.IsChecked = true;
            }
        }

        public bool IsVisibleAllocateDiffMode
        {
            get
            {
                return gridRoundMode.Visibility == Visibility.Visible;
            }
            // Collapsed takes the panel out of the layout, but the radio buttons keep their state
            // and AllocateDiffMode still reads them.
            set
            {
                if (value)
                    gridRoundMode.Visibility = Visibility.Visible;
                else
                    gridRoundMode.Visibility = Visibility.Collapsed;
            }
        }
    }
}
