/*
 * Dialog for entering a comment. The eComment editor gets focus once the window loads, Save closes
 * it with DialogResult true and Cancel with false.
 */
using DALRETRO.Helpers;

namespace DALRETRO
{
    public partial class InputCommentWindow : DevExpress.Xpf.Core.DXWindow
    {
        public InputCommentWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
        }

        private void bSaveDocument_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void bCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void DXWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            eComment.Focus();
        }
    }
}
