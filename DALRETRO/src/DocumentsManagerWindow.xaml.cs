/*
 * Hosts the given documents manager view as this window's whole content and calls its
 * RefreshGoodsTS and RefreshVskladGTDBackground at creation. The minimize button is hidden once
 * the window has loaded.
 */
using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for DocumentsManagerWindow.xaml
    /// </summary>
    public partial class DocumentsManagerWindow : DevExpress.Xpf.Core.DXWindow
    {
        public DocumentsManagerWindow(VDocumentsManager vDocumentsManager)
        {
            InitializeComponent();
            Helpers.WindowHelper.SetSmallIcon(this);
            Content = vDocumentsManager;
            vDocumentsManager.RefreshGoodsTS();
            vDocumentsManager.RefreshVskladGTDBackground();
        }
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Helpers.WindowHelper.HideMinimizeButton(this);
        }
    }
}
