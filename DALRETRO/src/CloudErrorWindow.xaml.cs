/*
 * Shows an error message with hidden details that a link reveals, as a modal window. The static
 * Show helper builds the window with an owner, can reveal the details at once, and blocks until OK
 * is pressed.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for CloudErrorWindow.xaml
    /// </summary>
    public partial class CloudErrorWindow : DXWindow
    {
        public CloudErrorWindow(string message, string detailMessage)
        {
            InitializeComponent();

            DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);

            txtMessage.Text = message;
            eDetails.Text = detailMessage;
        }

        /// <summary>
        /// With isExpandDetail, the link handler is called directly with null arguments, which it
        /// ignores, so the details show before the dialog opens.
        /// </summary>
        public static void Show(Window owner, string message, string detailMessage, bool isExpandDetail = false)
        {
            var wnd = new CloudErrorWindow(message, detailMessage) { Owner = owner };

            if (isExpandDetail)
                wnd.linkDetails_Click(null, null);

            wnd.ShowDialog();
        }

        private void linkDetails_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the collapsed link text for the detail box; the change is one-way while the
            // window is open.
            eDetails.Visibility = Visibility.Visible;
            txtDetails.Visibility = Visibility.Collapsed;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
