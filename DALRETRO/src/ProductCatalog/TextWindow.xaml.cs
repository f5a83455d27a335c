using System.Windows;
using DALRETRO.Helpers;

namespace DALRETRO.ProductCatalog
{
    /// <summary>
    /// Окно с сообщением
    /// </summary>
    public partial class TextWindow : DevExpress.Xpf.Core.DXWindow
    {
        /// <summary>
        /// Окно с сообщением
        /// </summary>
        /// <param name="text">Сообщение</param>
        public TextWindow(string text)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            // The text box is read-only, so the message can be selected and copied but not
            // changed.
            eText.Text = text;
        }


        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Done on Loaded, presumably because the window chrome must exist first.
            WindowHelper.HideMinimizeButton(this);
        }
    }
}
