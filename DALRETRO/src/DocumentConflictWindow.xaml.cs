/*
 * Asks the user how to settle a clash between a local document and its cloud copy, and reports the
 * choice through ConflictResultType and, for a cloud rewrite, Comment. The constructor fills the
 * version, workplace and comment fields and shows only the buttons that fit the given conflict
 * type. Each button handler sets the result and then DialogResult, which closes the modal window.
 * The caller reads ConflictResultType after ShowDialog returns; it stays Unknown when the window
 * is closed without a confirming choice.
 */
using System;
using System.Windows;
using DALRETRO.AppServices.Cloud;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Enum.Vsklad;
using DALRETRO.Vsklad;


namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for DocumentConflictWindow.xaml
    /// </summary>
    public partial class DocumentConfilcWindow : DevExpress.Xpf.Core.DXWindow
    {
        public DocumentConfilcWindow(DocumentConflictType documentConflictType, string version, int workplace,string comment)
        {
            InitializeComponent();
            Helpers.WindowHelper.SetSmallIcon(this);

            txtVersion.Text = version;
            txtWorkplace.Text = workplace.ToString();
            eComment.Text = comment;

            // These three buttons start hidden so that only the switch below decides which of them
            // appear.
            bOpenFromCloud.Visibility = Visibility.Collapsed;
            bOpenFromLocal.Visibility = Visibility.Collapsed;
            bCreateCopy.Visibility = Visibility.Collapsed;

            // Opening a stale local copy offers local or cloud, and saving over a newer cloud
            // version offers rewrite or copy; any other conflict type leaves the message text and
            // button visibility untouched.
            switch (documentConflictType)
            {
                case DocumentConflictType.DifferentVersionsOpening:
                     txtMessage.Text = "Документ, который вы собираетесь открыть устарел. В облаке находится более новая версия документа.";
                     bOpenFromLocal.Visibility = Visibility.Visible;
                     bOpenFromCloud.Visibility = Visibility.Visible;
                     break;
                case DocumentConflictType.MergeConflictSaving:
                     txtMessage.Text = "В облачном хранилище обнаружена более новая версия документа. Подтвердите перезапись документа, или создайте копию документа. Вы в любом случае, сможете восстановить текущую облачную версию документа в любой момент.";
                     bRewriteCloud.Visibility = Visibility.Visible;
                     bCreateCopy.Visibility = Visibility.Visible;
                     break;
            }
            // Set last so that closing the window by any route other than a handler below reports
            // Unknown.
            ConflictResultType = ConflictResultType.Unknown;
        }
        
        public string DeliveryNumber { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public string InvoiceNumber { get; set; }
        public string CorrectionNumber { get; set; }
        public ConflictResultType ConflictResultType { get; private set; }
        public string Comment { get; private set; }

        public DTInfo DTInfo { get; set; }

        private void bOpenFromCloud_Click(object sender, RoutedEventArgs e)
        {
            // Taking the cloud copy overwrites the local one, so it needs a Yes here; No leaves
            // the dialog open with the result unchanged.
            bool IsYes = DevExpress.Xpf.Core.DXMessageBox.Show
                      (this, "Ваш локальный документ будет перезаписан. Вы действительно хотите забрать документ из облака?", "Внимание!",
                       MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            if (IsYes)
            {
                ConflictResultType = ConflictResultType.GetCloudVariant;
                DialogResult = true;
            }
        }

        private void bOpenFromLocal_Click(object sender, RoutedEventArgs e)
        {
            ConflictResultType = ConflictResultType.GetLocalVariant;
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            ConflictResultType = ConflictResultType.Unknown;
            DialogResult = false;
        }

        private void bRewriteCloud_Click(object sender, RoutedEventArgs e)
        {
            var inputCommentWindow = new InputCommentWindow();
            inputCommentWindow.Owner = this;
            // Only a confirmed comment dialog (true, not false or null) stores its text and picks
            // the rewrite result; otherwise this dialog stays open.
            var result = inputCommentWindow.ShowDialog();
            if (result == true)
            {
                Comment = inputCommentWindow.eComment.Text;
                ConflictResultType = ConflictResultType.RewriteCloudVariant;
                DialogResult = true;
            }
        }

        private void bCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            // A null DTInfo falls into the plain-copy path, as does an export declaration. An import
            // one needs a registry number first; any other type makes this button do nothing.
            if (DTInfo == null || DTInfo.DocumentType == VskladDocumentType.Export)
            {
                ConflictResultType = ConflictResultType.CopySaveVariant;
                DialogResult = true;
            }
            else if (DTInfo != null && DTInfo.DocumentType == VskladDocumentType.Import)
            {
                var window = new InputGtdRegistryNumberWindow(DTInfo) { Owner = this, AllowRewrite = false };
                var saveResult = window.ShowDialog();
                // Cancelling the registry-number window keeps this dialog open and the result
                // unchanged.
                if (saveResult != true) return;
                ConflictResultType = ConflictResultType.CopySaveVariant;
                DialogResult = true;
            }
        }
    }
}
