/*
 * Dialog for a user field's new caption. The caller fills eCaption before showing it and reads it
 * afterwards; OK closes the dialog with a true result only when the text is not blank.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Новый заголовок пользовательского поля (вызывающий заполняет и читает eCaption)
    /// </summary>
    public partial class UserFieldRenameWindow : DXWindow
    {
        public UserFieldRenameWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);
            eCaption.Focus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Null and whitespace-only captions are rejected. The text is not trimmed here, so the
            // caller reads it exactly as typed.
            if (eCaption.Text == null || eCaption.Text.Trim().Length == 0)
            {
                DXMessageBox.Show(this, "Введите заголовок.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eCaption.Focus();
                return;
            }

            DialogResult = true;
        }
    }
}
