/*
 * Dialog that reports the outcome of a difference allocation. The caller makes one of three result
 * panels visible and may fill in the warning text, and the OK button closes the window with a true
 * dialog result.
 */
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.Vsklad
{
    /// <summary>
    /// Логика взаимодействия для AllocateDiffResultWindow.xaml
    /// </summary>
    public partial class AllocateDiffResultWindow : DXWindow
    {
        public AllocateDiffResultWindow()
        {
            InitializeComponent();
            Helpers.WindowHelper.SetSmallIcon(this);
        }

        /// <summary>
        /// The setter does nothing while the text box has not been created yet, and it assigns only
        /// when the text really changes, so setting the same value twice leaves the control
        /// untouched.
        /// </summary>
        public string WarningDetails
        {
            get
            {
                return txtWarningDetails.Text;
            }
            set
            {
                if (txtWarningDetails != null)
                {
                    if (txtWarningDetails.Text != value)
                        txtWarningDetails.Text = value;
                }
            }
        }

        /// <summary>
        /// Each Set method only shows its own panel and hides none, so calling two of them leaves
        /// both panels visible.
        /// </summary>
        public void SetOk()
        {
            gridResultOk.Visibility = Visibility.Visible;
        }

        public void SetWarning()
        {
            gridResultWarning.Visibility = Visibility.Visible;
        }

        public void SetError()
        {
            gridResultError.Visibility = Visibility.Visible;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
