/*
 * Assigns one document code, chosen from the catalog, to a batch of documents and saves each one.
 * The combo box is bound to a scratch Document, so the choice lives there until OK is pressed. OK
 * checks that a code is picked and asks for confirmation. It then locks the controls, saves the
 * documents one by one with a progress bar, and closes with a true result. While the save runs,
 * the isBusy flag makes the Closing handler refuse to close the window.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Document;
using PDServices = DALRETRO.AppServices.PDServices;
using DALRETRO.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Document = DALRETRO.Domain.Models.Document.Document;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for ChangeDocumentCodeWindow.xaml
    /// </summary>
    public partial class ChangeDocumentCodeWindow : DXWindow
    {
        private AppServices.PDServices.PDContext context;
        /// <summary>
        /// A scratch document that only holds the edited values; none of the target documents
        /// change until OK runs the save loop.
        /// </summary>
        private Document tempDocument;
        private List<Document> documents;
        /// <summary>
        /// True only during the save loop. DXWindow_Closing reads it to block closing mid-batch.
        /// </summary>
        private bool isBusy;

        public ChangeDocumentCodeWindow(List<Document> documents)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            context = Context.GetPDContext();
            tempDocument = new Document();
            this.documents = documents;

            var binding = new Binding("DocumentCode")
            {
                Source = tempDocument
            };

            // The items must be set before the binding so the bound value can match an entry in
            // the ordered catalog list.
            eCode.ItemsSource = Context.SessionManager.Catalogs.DocumentCodeCatalog.GetAllOrdered();
            eCode.SetBinding(BaseEdit.EditValueProperty, binding);

            // Subscribed after the binding is set, so later user choices trigger the optional name
            // copy.
            eCode.EditValueChanged += eCode_EditValueChanged;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // With no code chosen, the window stays open and focus returns to the editor.
            if (tempDocument.DocumentCode == null)
            {
                DXMessageBox.Show(this, "Введите код документа.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eCode.Focus();
                return;
            }

            // Answering No closes the dialog with a false result instead of returning to the
            // editor.
            if (DXMessageBox.Show("Применить данный код для выбранных документов?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                DialogResult = false;
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            bOK.IsEnabled = false;
            bCancel.IsEnabled = false;
            eCode.IsEnabled = false;
            progressBarEdit.Visibility = Visibility.Visible;

            isBusy = true;

            try
            {
                // Each document gets the code and is saved before the next one. For example, after
                // 3 of 12 saves the bar reads "3 of 12" at 25. With an empty list the loop never
                // runs and the success message still shows.
                int count = 0;
                int total = documents.Count;
                foreach (var item in documents)
                {
                    item.DocumentCode = tempDocument.DocumentCode;
                    context.SaveDocument(item);
                    count++;

                    progressBarEdit.Content = string.Format("Обработано {0} из {1}", count, total);
                    progressBarEdit.EditValue = (double)count / total * 100;
                    // Called after each save so the progress text and bar can update between saves
                    // on the UI thread.
                    ThreadUtils.ProcessMessage();
                }
            }
            finally
            {
                // Runs even if a save throws, so the controls unlock and isBusy is cleared. The
                // exception then propagates and skips the success message and DialogResult.
                Mouse.OverrideCursor = Cursors.Arrow;

                bOK.IsEnabled = true;
                bCancel.IsEnabled = true;
                eCode.IsEnabled = true;
                progressBarEdit.Visibility = Visibility.Collapsed;

                isBusy = false;
            }

            DXMessageBox.Show("Все коды успешно изменены.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            DialogResult = true;
        }

        private void e_KeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        private void eCode_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // When the user setting is on, the chosen code's name is copied into the scratch
            // document, cut to its first 250 characters; a 300-character name keeps 250. A null
            // name stays null.
            if (e.NewValue is DocumentCode value && value != null)
            {
                if (Context.SessionManager.UserSettingsManager.DocumentsSettings.CopyDocumentNameEnabled)
                {
                    tempDocument.Name = value.Name?.Length > 250 ? value.Name.Substring(0, 250) : value.Name;
                }
            }
        }

        private void DXWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels the close with a warning while the batch is saving, so a user cannot dismiss
            // the window mid-save.
            if (isBusy)
            {
                DXMessageBox.Show("Дождитесь завершения операции.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                e.Cancel = true;
            }
        }
    }
}
