/*
 * Dialog for entering a manufacturer synonym. OK closes it with a true result only when the text
 * is not blank, and the caller then reads eSynonym.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Helpers;

namespace DALRETRO.Spr
{
    /// <summary>
    /// Ввод синонима наименования производителя (вызывающий читает eSynonym)
    /// </summary>
    public partial class SynonymEditWindow : DXWindow
    {
        public SynonymEditWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            WindowHelper.HideMinimizeButton(this);
            eSynonym.Focus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Null, empty and whitespace-only text are rejected. The text is not trimmed here, so
            // the caller gets it with any surrounding spaces.
            if (eSynonym.Text == null || eSynonym.Text.Trim().Length == 0)
            {
                DXMessageBox.Show(this, "Введите синоним.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eSynonym.Focus();
                return;
            }

            DialogResult = true;
        }
    }
}
